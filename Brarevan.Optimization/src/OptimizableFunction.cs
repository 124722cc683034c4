using System.Collections.Generic;

using Brarevan.LinearAlgebra;


namespace Brarevan.Optimization
{
    /// <summary>
    /// Оптимизируемая функция
    /// </summary>
    public abstract class OptimizableFunction
    {
        /// <summary>
        /// Тип оптимизации
        /// </summary>
        internal OptimumType OptimumType;
        /// <summary>
        /// Метод дифференцирования используемый для вычисления производных
        /// </summary>
        DifferentiationScheme _differentiationScheme;
        /// <summary>
        /// Величина приращения используемая при вычислении производной
        /// </summary>
        double _delta;
        /// <summary>
        /// Переменные задачи
        /// </summary>
        private List<Variable> _variables;
        /// <summary>
        /// Количество вычислений функции
        /// </summary>
        private int _functionCalculationsCount;
        /// <summary>
        /// Количество вычислений производной
        /// </summary>
        private int _derivativeCalculationsCount;

        /// <summary>
        /// Метод дифференцирования используемый для вычисления производных
        /// </summary>
        public DifferentiationScheme DifferentiationScheme
        {
            get { return _differentiationScheme; }
            set { _differentiationScheme = value; }
        }
        /// <summary>
        /// Величина приращения используемая при вычислении производной
        /// </summary>
        public double Delta
        {
            get { return _delta; }
            set { _delta = value; }
        }
        /// <summary>
        /// Переменные задачи
        /// </summary>
        public List<Variable> Variables
        {
            get { return _variables; }
            private set { _variables = value; }
        }
        /// <summary>
        /// Количество вычислений функции
        /// </summary>
        public int FunctionCalculations
        {
            get { return _functionCalculationsCount; }
            internal set { _functionCalculationsCount = value; }
        }
        /// <summary>
        /// Количество вычислений производной
        /// </summary>
        public int DerivativeCalculations
        {
            get { return _derivativeCalculationsCount; }
            internal set { _derivativeCalculationsCount = value; }
        }
        public int Dimension
        {
            get { return Variables.Count; }
        }


        /// <summary>
        /// The default optimum type is Minimum; optimizers change it through
        /// Optimizator.OptimumType.
        /// </summary>
        protected OptimizableFunction(DifferentiationScheme differentiationScheme, double delta)
        {
            DifferentiationScheme = differentiationScheme;
            Delta = delta;
            Variables = new List<Variable>();
            OptimumType = OptimumType.Minimum;
        }
        protected OptimizableFunction(DifferentiationScheme differentiationScheme)
            : this(differentiationScheme, 1e-5)
        { }
        protected OptimizableFunction()
            : this(DifferentiationScheme.CenterScheme, 1e-5)
        { }

        /// <summary>
        /// Сторонний метод
        /// </summary>
        /// <param name="x">Аргумент</param>
        public abstract double Function(Vector x);
        /// <summary>
        /// Метод увеличивающий количество вычислений на 1
        /// </summary>
        /// <param name="x">Аргумент</param>
        /// <returns>Возвращает результат вычислений</returns>
        internal double F(Vector x)
        {
            // Each call counts once even though Function may be evaluated again elsewhere; direct
            // calls to Function are not counted.
            FunctionCalculations++;

            // Maximization is done by minimizing the negated function, so every optimizer can
            // compare values as if it always searched for a minimum.
            return OptimumType == OptimumType.Minimum ? Function(x) : -Function(x);
        }
        /// <summary>
        /// Метод увеличивающий количество вычислений на 1
        /// </summary>
        /// <param name="x">Аргумент</param>
        /// <param name="i">Компонента вектора по которому берется производная</param>
        /// <returns>Возвращает результат вычислений</returns>
        internal double dF(Vector x, int i)
        {
            DerivativeCalculations++;

            // The derivative is negated together with the function so that the sign stays
            // consistent with F when searching for a maximum.
            return OptimumType == OptimumType.Minimum ? dFunction(x, i) : -dFunction(x, i);
        }
        /// <summary>
        /// Первая производная
        /// </summary>
        public virtual double dFunction(Vector x, int i)
        {
            // Any unknown scheme value falls back to the central difference.
            switch (DifferentiationScheme)
            {
                case DifferentiationScheme.LeftScheme:
                    return LeftScheme(x, i);
                case DifferentiationScheme.RightScheme:
                    return RightScheme(x, i);
                case DifferentiationScheme.CenterScheme:
                    return CenterScheme(x, i);
                default:
                    return CenterScheme(x, i);
            }
        }
        /// <summary>
        /// Вторая производная
        /// </summary>
        public virtual double ddFunction(Vector x, int i, int j)
        {
            // Изготавливаем дельта-векторы
            var x1 = new Vector(x);
            var x2 = new Vector(x);
            var x3 = new Vector(x);
            x1[i] -= Delta;
            x3[i] -= Delta;
            x2[j] += Delta;
            x3[j] += Delta;
            // Находим вторую производную
            return (Function(x2) - Function(x) - Function(x3) + Function(x1)) / (Delta * Delta);
        }
        /// <summary>
        /// Левая разностная схема
        /// </summary>
        /// <param name="x0">Координаты точки</param>
        /// <param name="i">Компонента вектора по которому берется производная</param>
        private double LeftScheme(Vector x0, int i)
        {
            var x1 = new Vector(x0);
            x1[i] -= Delta;

            // One-sided difference with error of order Delta; it needs x0[i] - Delta to lie in the
            // domain.
            return (Function(x0) - Function(x1)) / Delta;
        }
        /// <summary>
        /// Правая разностная схема
        /// </summary>
        /// <param name="x0">Координаты точки</param>
        /// <param name="i">Компонента вектора по которому берется производная</param>
        private double RightScheme(Vector x0, int i)
        {
            var x1 = new Vector(x0);
            x1[i] += Delta;

            // Needs x0[i] + Delta to lie in the domain, which makes it usable at a lower bound.
            return (Function(x1) - Function(x0)) / Delta;
        }
        /// <summary>
        /// Центральная разностная схема
        /// </summary>
        /// <param name="x0">Координаты точки</param>
        /// <param name="i">Компонента вектора по которому берется производная</param>
        private double CenterScheme(Vector x0, int i)
        {
            var x1 = new Vector(x0);
            var x2 = new Vector(x0);
            x1[i] += Delta;
            x2[i] -= Delta;

            // Equivalent to dividing by 2*Delta; for f = x*x at x = 1 with Delta = 0.1 it gives
            // (1.21 - 0.81) / 0.1 * 0.5 = 2.
            return (Function(x1) - Function(x2)) / Delta * 0.5;
        }
    }
}
