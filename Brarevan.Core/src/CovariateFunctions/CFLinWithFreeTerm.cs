using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.CovariateFunctions
{
    /// <summary>
    /// Реализация ковариационной функции "Линейная с выбираемыми параметрами и свободным членом"
    /// </summary>
	[StatsObject("NameLinWithFreeTerm", "Images/CovariateFunctions/CFLinWithFreeTerm.gif")]
    public sealed class CFLinWithFreeTerm : ICovariateFunction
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
            get { return Resources.NameLinWithFreeTerm; }
        }

        /// <summary>
        /// Значение ковариационной функции
        /// </summary>
        /// <param name="x">Конкретная реализация вектора независимых переменных</param>
        /// <param name="beta">Конкретная реализация вектора параметров</param>
        /// <returns>Значение ковариационной функции</returns>
        public double F(Vector x, Vector beta)
        {
            // p = b0 + b1*x1 + b2*x2 + ....
            double p = beta[0];
            // beta[0] is the intercept, so x must hold at least beta.Size - 1 entries; x[i-1]
            // pairs with beta[i].
            for (int i = 1; i < beta.Size; i++) p += beta[i]*x[i - 1];
            return p;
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
            // Index 0 is the intercept with constant derivative 1; other indices shift down by one
            // into x.
            return number == 0 ? 1 : x[number - 1];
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
            // The function is linear in beta, so every second derivative is zero.
            return 0;
        }
    }
}
