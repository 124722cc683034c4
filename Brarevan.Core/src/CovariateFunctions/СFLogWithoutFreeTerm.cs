#region Using

using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;

#endregion

///<summary>Пространство имен содержит ковариантные функции.</summary>
namespace Brarevan.Core.CovariateFunctions
{
    /// <summary>
    /// Логарифмическая ковариантная функция 
    /// [без свободного члена].
    /// </summary>
    [StatsObject(
        "NameLogWithoutFreeTerm",
        "Images/CovariateFunctions/СFLogWithoutFreeTerm.gif")]
    public sealed class СFLogWithoutFreeTerm : ICovariateFunction
    {
        #region ICovariateFunction Members

        /// <summary>
        /// Индикатор наличия свободного параметра.
        /// </summary>
        public bool IsHaveFreeTerm
        {
            // There is no separate free parameter, so every entry of beta multiplies a covariate.
            get { return false; }
        }

        /// <summary>
        /// Название класса в текущей культуре.
        /// </summary>
        public string Name
        {
            // The display name comes from resources, so it follows the current UI culture.
            get { return Resources.NameLogWithoutFreeTerm; }
        }

        /// <summary>
        /// Значение ковариантной функции.
        /// </summary>
        /// <param name="x">Вектор кавариат.</param>
        /// <param name="beta">Вектор параметров.</param>
        /// <returns>Значение ковариантной функции.</returns>
        public double F(Vector x, Vector beta)
        {
            // The value is ln(1 + e^z) with z = x*beta, which is always positive. At z = 0 it is
            // ln 2, about 0.693.
            return Math.Log(1.0 + MathFunctions.Exp(x*beta));
        }

        /// <summary>
        /// Значение первой производной ковариантной функции
        /// по параметру beta от номера number.
        /// </summary>
        /// <param name="number">Номер параметра.</param>
        /// <param name="x">Вектор кавариат.</param>
        /// <param name="beta">Вектор параметров.</param>
        /// <returns>Значение первой производной ковариантной функции.</returns>
        public double dF(int number, Vector x, Vector beta)
        {
            // First derivative: the covariate x[number] times e^z/(1 + e^z), which lies between 0
            // and 1. At z = 0 it equals x[number]/2. The index must be a valid position in x.
            return x[number]*MathFunctions.Exp(x*beta)/(1.0 + MathFunctions.Exp(x*beta));
        }

        /// <summary>
        /// Значение второй производной ковариантной функции
        /// по параметру beta от номера number1 и number2.
        /// </summary>
        /// <param name="number1">Номер первого параметра.</param>
        /// <param name="number2">Номер второго параметра.</param>
        /// <param name="x">Вектор кавариат.</param>
        /// <param name="beta">Вектор параметров.</param>
        /// <returns>Значение второй производной ковариантной функции.</returns>
        public double ddF(int number1, int number2, Vector x, Vector beta)
        {
            // Second derivative of ln(1 + e^z) with z = x*beta: x[number1]*x[number2]*e^z/(1 +
            // e^z)^2. It is symmetric in number1 and number2, and at z = 0 it equals
            // x[number1]*x[number2]/4.
            return x[number1]*x[number2]*MathFunctions.Exp(x*beta)/Math.Pow(1.0 + MathFunctions.Exp(x*beta), 2.0);
        }

        #endregion
    }
}
