using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.CovariateFunctions
{
    /// <summary>
    /// Реализация ковариационной функции "Линейная без свободного члена"
    /// </summary>
	[StatsObject("NameLinWithoutFreeTerm", "Images/CovariateFunctions/CFLinWithoutFreeTerm.gif")]
    public sealed class CFLinWithoutFreeTerm : ICovariateFunction
    {
        /// <summary>
        /// Наличие свободного члена в выражении ковариационной функции
        /// </summary>
        /// <returns>true - да, false - нет</returns>
        public bool IsHaveFreeTerm
        {
            get { return false; }
        }

        /// <summary>
        /// Название ковариационной функции
        /// </summary>
        /// <returns>Строка, содержащяя нименование</returns>
        public string Name
        {
            get { return Resources.NameLinWithoutFreeTerm; }
        }

        /// <summary>
        /// Значение ковариационной функции
        /// </summary>
        /// <param name="x">Конкретная реализация вектора независимых переменных</param>
        /// <param name="beta">Конкретная реализация вектора параметров</param>
        /// <returns>Значение ковариационной функции</returns>
        public double F(Vector x, Vector beta)
        {
            // p = b1*x1 + b2*x2 + ....
            return x*beta;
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
            return x[number];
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
