using System;

using Brarevan.LinearAlgebra;


namespace Brarevan.Optimization
{

    /// <summary>
    /// Класс оптимизатора
    /// </summary>
    public abstract class Optimizator
    {
        /// <summary>
        /// Номер проделанной итерации
        /// </summary>
        private int _iterationNumber;
        /// <summary>
        /// Оптимизируемая функция
        /// </summary>
        private OptimizableFunction _function;
        /// <summary>
        /// Начальная точка поиска минимума
        /// </summary>
        private Vector _x0;
        /// <summary>
        /// Заданная точность вычислений
        /// </summary>
        private double _eps;
        /// <summary>
        /// Текущая точка методы
        /// </summary>
        private Vector _current_x;
        /// <summary>
        /// Текущая точность решения
        /// </summary>
        private double _current_eps;
        /// <summary>
        /// Максимальное количество итераций
        /// </summary>
        private int _maxIterationNumber;

        /// <summary>
        /// Оптимизируемая функция
        /// </summary>
        public OptimizableFunction Function
        {
            get { return _function; }
            private set { _function = value; }
        }
        /// <summary>
        /// Начальная точка поиска минимума
        /// </summary>
        public Vector X0
        {
            get { return _x0; }
            set { _x0 = value; }
        }
        /// <summary>
        /// Заданная точность вычислений
        /// </summary>
        public double Eps
        {
            get { return _eps; }
            set { _eps = value; }
        }
        /// <summary>
        /// Направление поиска экстремума
        /// </summary>
        public OptimumType OptimumType
        {
            get { return Function.OptimumType; }
            set { Function.OptimumType = value; }
        }
        /// <summary>
        /// Текущая точка методы
        /// </summary>
        public Vector CurrentX
        {
            get { return _current_x; }
            protected set { _current_x = value; }
        }
        /// <summary>
        /// Текущая точность решения
        /// </summary>
        public double CurrentEps
        {
            get { return _current_eps; }
            protected set { _current_eps = value; }
        }
        /// <summary>
        /// Значение функции в текущей точке
        /// </summary>
        public double CurrentF
        {
            // The unnegated Function is used, so this is the true value even when searching for a
            // maximum, and it is not counted.
            get { return Function.Function(CurrentX); }
        }
        /// <summary>
        /// Номер текущей итерации
        /// </summary>
        public int IterationNumber
        {
            get { return _iterationNumber; }
            protected set
            {
                // The event and the limit check run only when the value actually changes, so
                // assigning the same number again does nothing.
                if (_iterationNumber != value)
                {
                    // Устанавливаем значение выполняемой иттерации
                    _iterationNumber = value;
                    // Генерируем событие взхода на иттерацию
                    var ie = new IterationEventArgs(_iterationNumber);
                    // Handlers run before the limit check, so they also see the iteration that
                    // causes the exception.
                    OnIterationCompleted(ie);

                    // Проверяем не превышает ли количество итераций количество разрешенных
                    if (_iterationNumber > MaxIterationNumber)
                    {
                        throw new OptimizationException(
                            "Количество итераций метода превысило максимальное значение", this);
                    }
                }
            }
        }
        /// <summary>
        /// Максимальное количество итераций подхода
        /// </summary>
        public int MaxIterationNumber
        {
            get { return _maxIterationNumber; }
            set { _maxIterationNumber = value; }
        }


        protected Optimizator(OptimizableFunction function)
        {
            if (function == null)
            {
                throw new ArgumentNullException("function");
            }

            Function = function;
            Eps = 1e-5;
            MaxIterationNumber = 100;
            // The counters are reset here, so a shared function object restarts its counts
            // whenever a new optimizer is built on it.
            Function.FunctionCalculations = 0;
            Function.DerivativeCalculations = 0;
        }

        /// <summary>
        /// Основной метод вычислений
        /// </summary>
        /// <returns>Оптимум</returns>
        public abstract Vector Optimize();
        /// <summary>
        /// Останавливает оптимизацию задач
        /// </summary>
        public void Stop()
        {
            // Setting the number to the limit raises the event without throwing; loops that
            // compare against MaxIterationNumber then end.
            IterationNumber = MaxIterationNumber;
        }
        /// <summary>
        /// Относительная ошибка между x и y
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">y</param>
        /// <returns>Возвращает ошибку между x и y</returns>
        protected static double RelativeError(double x, double y)
        {
            // Without this guard 0/0 would give NaN; when only one value is zero the result is 1.
            if (x == 0 && y == 0) return 0;
            x = Math.Abs(x); y = Math.Abs(y);
            return (Math.Abs(x - y) / Math.Max(x, y));
        }
        /// <summary>
        /// Устанавливает начальную точку поиска
        /// </summary>
        protected void CreateX0()
        {
            X0 = new Vector(Function.Dimension);
            for (int i = 0; i < Function.Dimension; i++)
            {
                var min = Function.Variables[i].Domain.Min;
                var max = Function.Variables[i].Domain.Max;
                var mid = 0.5 * (min + max);
                // The step is at most 0.1 and at most half the interval width.
                var delta = Math.Min(0.1, 0.5 * (max - min));
                double x;
                // The start point is the bound closest to zero if it is nearer to zero than the
                // midpoint; otherwise the midpoint is used. From the upper bound the step is made
                // negative.
                if (Math.Abs(min) < Math.Abs(max) && Math.Abs(min) < Math.Abs(mid))
                {
                    x = min;
                }
                else
                {
                    if (Math.Abs(max) < Math.Abs(min) && Math.Abs(max) < Math.Abs(mid))
                    {
                        x = max;
                        delta = -delta;
                    }
                    else
                    {
                        x = mid;
                    }
                }

                // When the chosen point lies outside [min, max], it is pushed inward by halving
                // steps.
                while (x < min || x > max)
                {
                    x += delta;
                    delta *= 0.5;
                }
                X0[i] = x;
            }
        }

        /// <summary>
        /// Аргументы события итерации
        /// </summary>
        public class IterationEventArgs : EventArgs
        {
            /// <summary>
            /// Номер иттерации
            /// </summary>
            private int _iterationNumber;

            /// <summary>
            /// Номер иттерации
            /// </summary>
            public int IterationNumber
            {
                get { return _iterationNumber; }
                private set { _iterationNumber = value; }
            }


            public IterationEventArgs(int iteration)
            {
                IterationNumber = iteration;
            }
        }
        /// <summary>
        /// Делегат обработчика итераций
        /// </summary>
        /// <param name="sender">Процедура отправитель</param>
        /// <param name="e">Аргументы события</param>
        public delegate void IterationEventHandler(object sender, IterationEventArgs e);

        /// <summary>
        /// Событие генерируемое при входе на новую итерацию
        /// </summary>
        public event IterationEventHandler IterationCompleted;

        /// <summary>
        /// Метод генерирующий событие при переходе к новой иттерации
        /// </summary>
        /// <param name="e">Аргументы переменной</param>
        private void OnIterationCompleted(IterationEventArgs e)
        {
            var handler = IterationCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
