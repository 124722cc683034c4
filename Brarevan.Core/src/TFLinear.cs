using System;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core
{
    /// <summary>
    /// Линейная тренд-функция
    /// </summary>
    public sealed class TFLinear : ITrendFunctions
    {
        /// <summary>
        /// Задает имеет ли данная функция свободный член
        /// </summary>
        public bool IsHaveFreeTerm { get { return true; } }
        /// <summary>
        /// Задает имя модели
        /// </summary>
        public string Name { get { return "LinearTrend"; } }

        /// <summary>
        /// Вычисление значния линенйной тренд-функции
        /// </summary>
        /// <param name="t">Параметр, время</param>
        /// <param name="alpha">Значение неопределённых параметров линеной функции</param>
        /// <returns>Значение линейной тренд-функции</returns>
        public double F(double t, Vector alpha)
        {
            // alpha needs at least two entries: intercept alpha[0] and slope alpha[1]. With alpha
            // = (2, 0.5) and t = 4, F = 4.
            return alpha[0] + alpha[1] * t;
        }
        /// <summary>
        /// Вычисление первой производной частной функции
        /// </summary>
        /// <param name="number">Номер принемаемый значения 1,2,... что соответствует первой производной по свободному члену, первой производной по множителю и тд</param>
        /// <param name="t">Параметр, время</param>
        /// <param name="alpha">Значение неопределённых параметров линеной функции</param>
        /// <returns>Значение первой производной частной функции</returns>
        public double dF(Int32 number, double t, Vector alpha)
        {
            ///производная по свободному члену
            if (number == 0)
            {
                // Index 0 is the intercept, as in F; any other index is treated as the slope.
                return 1;
            }
            ///производная по множителю
           else
            {
                return t;
            }
        }
        /// <summary>
        /// Вычисление второй производной частной функции линейной тренд-функции
        /// </summary>
        /// <param name="number1">Номер параметра тренд фунции, от которого берем первую производную</param>
        /// <param name="number2">Номер параметра тренд функции, от которого тоже берем первую производную</param>
        /// <param name="t">Параметр, время</param>
        /// <param name="alpha">Значение неопредленных параметров линейной функции</param>
        /// <returns>Значение второй производной от частной функции линейной тренд-функции </returns>
        public double ddF(Int32 number1, Int32 number2, double t, Vector alpha)
        {
            // The function is linear in alpha, so every second derivative is zero.
            return 0;
        }        
    }
}
