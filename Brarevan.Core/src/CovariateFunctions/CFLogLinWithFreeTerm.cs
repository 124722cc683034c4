using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.CovariateFunctions
{
    /// <summary>
    /// Реализация ковариационной функции "Лог-линейная со свободным членом": exp(b0 + b1*x1 + ...)
    /// </summary>
	[StatsObject("NameLogLinWithFreeTerm", "Images/CovariateFunctions/CFLogLinWithFreeTerm.gif")]
    public sealed class CFLogLinWithFreeTerm : ICovariateFunction
    {
        /// <summary>
        /// Наличие свободного члена в выражении ковариационной функции
        /// </summary>
        /// <returns>true - да, false - нет</returns>
        public bool IsHaveFreeTerm
        {
            get { return true; }
        }

        /// <summary>
        /// Название ковариационной функции
        /// </summary>
        /// <returns>Строка, содержащяя нименование</returns>
        public string Name
        {
            get { return Resources.NameLogLinWithFreeTerm; }
        }

        /// <summary>
        /// Значение ковариационной функции
        /// </summary>
        /// <param name="x">Конкретная реализация вектора независимых переменных</param>
        /// <param name="beta">Конкретная реализация вектора параметров</param>
        /// <returns>Значение ковариационной функции</returns>
        public double F(Vector x, Vector beta)
        {
            // p = exp(b0 + b1*x1 + b2*x2 + ....); x[i-1] pairs with beta[i].
            double p = beta[0];
            for (int i = 1; i < beta.Size; i++) p += beta[i]*x[i - 1];
            return MathFunctions.Exp(p);
        }

        /// <summary>
        /// Производная ковариационной функции по компоненте параметра
        /// </summary>
        /// <param name="number">Номер параметра</param>
        /// <param name="x">Конкретная реализация вектора независимых переменных</param>
        /// <param name="beta">Конкретная реализация вектора параметров</param>
        /// <returns>Значение производной</returns>
        public double dF(int number, Vector x, Vector beta)
        {
            // The intercept's covariate is 1.
            return (number == 0 ? 1 : x[number - 1])*F(x, beta);
        }

        /// <summary>
        /// Вторая производная ковариационной функции по компонентам параметров
        /// </summary>
        /// <param name="number1">Номер параметра</param>
        /// <param name="number2">Номер параметра</param>
        /// <param name="x">Конкретная реализация вектора независимых переменных</param>
        /// <param name="beta">Конкретная реализация вектора параметров</param>
        /// <returns>Значение второй производной по компонентам параметров</returns>
        public double ddF(int number1, int number2, Vector x, Vector beta)
        {
            return (number2 == 0 ? 1 : x[number2 - 1])*dF(number1, x, beta);
        }
    }
}
