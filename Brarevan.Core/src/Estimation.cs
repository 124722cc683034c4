using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.Optimization.Methods;

namespace Brarevan.Core
{
    /// <summary>
    /// Оценивание параметров закона распределения или модели путем оптимизации функции
    /// (как правило, логарифмической функции правдоподобия).
    /// </summary>
    public sealed class Estimation : Optimizator
    {
        /// <summary>
        /// Класс информирующий о ходе оценивания; может отсутствовать
        /// </summary>
        public ProgressInformer Informer { get; set; }

        /// <summary>
        /// Значение оптимизируемой функции в найденной точке
        /// </summary>
        public double F
        {
            get { return CurrentF; }
        }

        public Estimation(OptimizableFunction function)
            : base(function)
        {
        }

        /// <summary>
        /// Оценивает параметры <paramref name="parameters"/> по выборке <paramref name="sample"/>
        /// и присваивает им найденные значения.
        /// </summary>
        public void Estimate<T>(IParameters parameters, Sample<T> sample) where T : Observation, new()
        {
            // The variables are rebuilt on every call, because one likelihood function may serve
            // several estimations in turn.
            Function.Variables.Clear();
            parameters.ParametersToOptimizableVariables(this, sample);
            parameters.ApplyParameters(Optimize());
        }

        /// <summary>
        /// Ищет оптимум покоординатным методом Гаусса, который не выходит из областей
        /// определения переменных и не требует производных.
        /// </summary>
        /// <returns>Найденная точка</returns>
        public override Vector Optimize()
        {
            if (X0 == null) CreateX0();

            var method = new Gaussian(Function) { X0 = new Vector(X0), Eps = Eps, MaxIterationNumber = MaxIterationNumber };
            if (Informer != null)
            {
                Informer.MaxIteration = MaxIterationNumber;
                method.IterationCompleted += (sender, e) =>
                {
                    Informer.ChangeIteration(e.IterationNumber);
                    if (Informer.CancelOperation) method.Stop();
                };
            }

            Vector x;
            try
            {
                x = method.Optimize();
            }
            catch (OptimizationException)
            {
                // On the iteration limit or a cancellation the point reached so far is kept.
                x = method.CurrentX ?? X0;
            }

            CurrentX = x;
            IterationNumber = System.Math.Min(method.IterationNumber, MaxIterationNumber);
            return x;
        }
    }
}
