using System;
using System.Collections.Generic;
using System.Linq;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.Core.ContinuousVariates;

namespace Brarevan.Core
{
    /// <summary>
    /// Модель постепенных отказов
    /// </summary>
    public class DegradationModel : IParameters, ICloneable
    {
        /// <summary>
        /// Оптимизируемая функция, которая используеться для оценки параметров данной модели. 
        /// </summary>
        public class DegradationLikelihoodFunction : OptimizableFunction
        {
            /// <summary>
            /// Модель, которая использовалась для создания данного объекта
            /// </summary>
            public DegradationModel Model;

            /// <summary>
            /// Вычисление логарифмической функции правдоподобия, от случайной величины с нормированным законом распределения
            /// </summary>
            /// <param name="alpha"></param>
            /// <returns></returns>
            public override double Function(Vector alpha)
            {
                // The parameters are written into the shared model, so every call changes Model
                // and Rvariate as a side effect.
                Model.ApplyParameters(alpha);

                Vector beta = Model.TrendParametersToVector();

                RVContinuous rv = Model.Rvariate;

                double lnL = 0;
                for (int i = 0;i < Model.Sample.Size;i++)
                {
                    for (int j = 0; j < Model.Sample[i].DegProcessDifZ.Count(); j++)
                    {
                        // Помещаем произведение в плотность распределения 
                        rv.Parameters[ParameterType.Scale].Value *= Model.TFunction.F((Model.Sample[i].DegProcessT[j + 1]) - (Model.Sample[i].DegProcessT[j]), beta);
                        // Ищем логарифмическую плотность распределения
                        lnL += Math.Log(rv.f(Model.Sample[i].DegProcessDifZ[j]));
                        // Возвращаем первоначальное качение плотности распределения
                        rv.Parameters[ParameterType.Scale].Value /= Model.TFunction.F((Model.Sample[i].DegProcessT[j + 1]) - (Model.Sample[i].DegProcessT[j]), beta);
                    }
                }
                return lnL;
            }
        }

        /// <summary>
        /// Название данной модели. Если это нетривиальная модель для постепенных отказов, приниматься значний ничего не должно,
        /// т.е. их функция должна представлять собой тождественый ноль
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Выборка, состоящая наблюдения вида (t, z, type). Выборка используеться для вычисления параметров модели
        /// </summary>
        public Sample<ObservationWithDegradation> Sample { get; protected set; }

        /// <summary>
        /// Случайная величина для остатка Z, которая специфицируется в той же области, что и данная модель (NO или WEI)
        /// </summary>
        public RVContinuous Rvariate { get; protected set; }

        /// <summary>
        /// Набор параметров случайной величины, специфицирующей данную модель. 
        /// </summary>
        public Dictionary<ParameterType, RVParameter> RVParameters
        {
            get { return Rvariate.Parameters; }
        }
        /// <summary>
        /// Объект, по которому можно обращаться к значениям параметров alpha тренд-функций F(t,alpha)
        /// </summary>
        public Brarevan.Optimization.OptimizableFunction LikelihoodFunction { get; set; }
        /// <summary>
        /// Параметры данной модели
        /// </summary>
        public Parameter[] TrendParameters { get; private set; }

        /// <summary>
        /// Параметры данной модели
        /// </summary>
        public virtual Parameter[] Parameters { get { return Rvariate.ParametersList.Concat(TrendParameters).ToArray(); } }

        /// <summary>
        /// Параметры данной модели
        /// </summary>
        public virtual List<Parameter> ParametersList
        {
            get { return Rvariate.ParametersList.Concat(TrendParameters).ToList(); }
        }

        /// <summary>
        /// Задает свойства оптимайзера в соответвии с тем, каким образом модель определяет
        /// свои параметры
        /// <remarks>
        /// Extends optimizables parameters of degradation model
        /// </remarks>
        /// </summary>
        /// <param name="optimizator">Оптимизатор, который был создан при помощи конструктора по умолчанию</param>
        /// <exception cref="ArgumentNullException"/>
        public void ParametersToOptimizableVariables<T>(Optimizator optimizator, Sample<T> sample) where T : Observation, new()
        {
            if (null == optimizator)
            {
                throw new ArgumentNullException("optimizator");
            }
            if (null == sample)
            {
                throw new ArgumentNullException("sample");
            }

            // X0 is rebuilt only when the optimizer had none before the random variable filled in
            // its own part.
            bool needUpdate = optimizator.X0 == null;

            Rvariate.ParametersToOptimizableVariables(optimizator, sample);

            /// copy previous X0 and create a new one
            if (needUpdate)
            {
                var old = new Vector(optimizator.X0);
                // The random variable parameters come first and the trend parameters follow, the
                // same layout that ApplyParameters and ParametersToVector use.
                optimizator.X0 = new Vector(Rvariate.Dimension + TrendParameters.Length);
                for (int i = 0; i < Rvariate.Dimension; i++)
                {
                    optimizator.X0[i] = old[i];
                }
            }

            //deg trend functions's params
            for (int i = 0; i < TrendParameters.Length; ++i)
            {
                ///for adding new params in arguments of objective function
                if (!TrendParameters[i].IsEstimated)
                {
                    // A trend parameter that is not estimated still takes a slot in the variable
                    // list, kept as a constant, so the vector indices stay aligned.
                    optimizator.Function.Variables.Add(new Variable(VariableType.Constant));
                    if (needUpdate)
                    {
                        optimizator.X0[Rvariate.Dimension + i] = TrendParameters[i].Value;
                    }
                }
                else
                {
                    // The domain for an estimated trend parameter is closed at the left bound and
                    // open at the right.
                    var domain = new ContinuousDomain(new Expression(TrendParameters[i].LeftBound), BoundType.Closed, new Expression(TrendParameters[i].RightBound), BoundType.Open);
                    optimizator.Function.Variables.Add(new Variable(VariableType.Estimated, domain));

                    if (needUpdate)
                    {
                        optimizator.X0[Rvariate.Dimension + i] = TrendParameters[i].InitialEstimate();
                    }
                }
            }
        }

        /// <summary>
        /// Задает значение параметров расширенной модели по вектору их численных значений. Количество параметров расширенной модели равно
        /// количеству параметров закона распределения остатков плюс количеству тренд-функций F(t,alpha).
        /// <remarks>
        /// Sets values of parameters from numeral vector. Number of parameters is a count of parameters 
        /// of rv + count of trend-parameters 
        /// </remarks>
        /// </summary>
        /// <param name="x">Вектор численных значений параметров</param>
        public void ApplyParameters(Vector x)
        {
            if (null == x)
            {
                throw new ArgumentNullException("x");
            }
            // The length check uses RVParameters.Count, while the copy loops below use
            // Rvariate.Dimension; both must agree.
            if (x.Size != RVParameters.Count + TrendParameters.Length)
            {
                throw new ArgumentException("Vector.Size != RVParameters.Count + TrendParameters.Length");
            }
            for (int i = 0; i < Rvariate.Dimension; i++)
            {
                // Parameter i is taken to be the ParameterType value cast from i, so the enum
                // order defines the vector layout.
                Rvariate[(ParameterType)i] = x[i];                
            }

            for (int i = 0; i < TrendParameters.Length; ++i)
            {
                TrendParameters[i].Value = x[Rvariate.Dimension + i];
            }
        }

        /// <summary>
        /// Переводит заданный объект ParameterType в тип Vector
        /// </summary>
        /// <returns>Объект типа Vector</returns>
        public virtual Vector ParametersToVector()
        {
            Vector x = new Vector(Rvariate.Dimension + TrendParameters.Length);
            for (int i = 0; i < Rvariate.Dimension; i++)
            {
                x[i] = Rvariate[(ParameterType)i];
            }

            for (int i = 0; i < TrendParameters.Length; ++i)
            {
                x[Rvariate.Dimension + i] = TrendParameters[i].Value;
            }
            return x;
        }

        /// <summary>
        /// Переводит заданный объект ParameterType только тренд функций в тип Vector
        /// </summary>
        /// <returns>Объект типа Vector</returns>
        public Vector TrendParametersToVector()
        {
            Vector x = new Vector(TrendParameters.Length);
            
            for (int i = 0; i < TrendParameters.Length; ++i)
            {
                x[i] = TrendParameters[i].Value;
            }
            return x;
        }

        /// <summary>
        /// Имя параметра под зеданным номером
        /// </summary>
        /// <param name="i">Номер параметра</param>
        /// <returns>Имя i-го параметра</returns>
        public virtual string ParameterName(int i)
        {
            if (i < Rvariate.Dimension)
                {
                return String.Format("θ{0}", i + 1);
            }

            // Every trend parameter gets the same name, "alpha", with no index.
            return "alpha";
        }

            /// <summary>
        /// Тренд функция
        /// </summary>
        public ITrendFunctions TFunction { get; private set; }

        /// <summary>
        /// Получения выборки по времени в соответствии с вычисленными оценками параметров
        /// </summary>
        /// <param name="time0">Начальное время</param>
        /// <param name="timeDist">Время до следующей точки, необходимо для задания закона распределения</param>
        /// <param name="isUniform">Равномерно ли распределена последовательность</param>
        public void GetTimeSample(double time0, double timeDist, Int32 isUniform)
        {
            // Равномерный закон распределения назначения временного интервала 
            RVUniform rvUnif = new RVUniform(0, 1);

            // Вычисляем t_j
            for (int i = 0; i < Sample.Size; i++)
            {
                // Only the first sample element has its time grid generated; every other element
                // copies that grid.
                if (i == 0)
                {
                    // Задаем начальное значение времени последоватольности наблюдений
                    Sample[i].DegProcessT[0] = time0;

                    // Вычисляем первые временные отсчет последовательности через убывающее расстояния распределенное по заданному закону
                    for (int j = 0; j < Sample[i].DegProcessDifZ.Count(); j++)
                    {
                        // Если распределение не равномерно, то выбираем его через subSample
                        if (isUniform == 0)
                        {
                            Sample<Observation> subSample = SampleOperations.CreateSample(rvUnif, 1);

                            // Non-uniform steps are timeDist multiplied by a U(0,1) draw, so each
                            // step lies in [0, timeDist).
                            Sample[i].DegProcessT[j + 1] = Sample[i].DegProcessT[j] + timeDist * subSample[0].Value;
                        }
                        else
                        {
                            Sample[i].DegProcessT[j + 1] = Sample[i].DegProcessT[j] + timeDist;
                        }
                    }
                }
                else
                { 
                    // Каждый последующие выборки по времени, начиная со второй, равны первой
                    for (int j = 0; j < Sample[i].DegProcessT.Count(); j++)
                    {
                        // This copies values, not the array reference, so later edits to element 0
                        // do not reach the other elements.
                        Sample[i].DegProcessT[j] = Sample[0].DegProcessT[j];
                    }
                }
            }
        }

        /// <summary>
        /// Получения наблюдений, в соответствии с вычисленными оценками параметров
        /// </summary>
        public void GetSample()
        {
            // Равномерный закон распределения назначения временного интервала 
            RVUniform rvUnif = new RVUniform(0, 1);
            
            // Вычисляем trend
            Vector trendParam = TrendParametersToVector();

            // Вычисляем Z_i_j
            for (int i = 0; i < Sample.Size; i++){
                for (int j = 0; j < Sample[i].DegProcessDifZ.Count(); j++) {
                    Sample<Observation> subSample = SampleOperations.CreateSample(rvUnif, 1);

                    // Each increment is the trend value at the step length times an inverse-CDF
                    // draw from the residual distribution, the same scale form the likelihood
                    // uses.
                    Sample[i].DegProcessDifZ[j] = TFunction.F((Sample[i].DegProcessT[j + 1]) - (Sample[i].DegProcessT[j]), trendParam) * Rvariate.FInv(subSample[0].Value);
                }
            }
        }

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="sample">Выборка из размеченных данных: значение, тип и момент окончания наблюдения</param>
        /// <param name="trendFunction">Тренд функция</param>
        /// <param name="rvariate">Случайная величина, специфицирующая данную модель где RVParameters - набор параметров данной модели</param>
        /// <param name="parametersCount">Количество параметров в тренд функции</param>
        public DegradationModel(Sample<ObservationWithDegradation> sample, ITrendFunctions trendFunction, RVContinuous rvariate, Int32 parametersCount)
        {
            if (null == rvariate)
            {
                throw new ArgumentNullException("rvariate");
            }
            else
            {
                this.Rvariate = rvariate;
            }

            if (null == sample)
            {
                throw new ArgumentNullException("sample");
            }
            else
            {
                this.Sample = sample;
            }
            // Создаем максимально правдоподнбную оптимизируемую функцию 
            LikelihoodFunction = new DegradationLikelihoodFunction() { Model = this };

            TrendParameters = new Parameter[parametersCount];
            for (int i = 0; i < parametersCount; ++i)
            {
                // Each trend parameter starts at 1 with an empty name: at 0 the trend, and so the
                // scale of the increments, would be zero and the likelihood undefined.
                TrendParameters[i] = new Parameter(1, "");
            }

            this.TFunction = trendFunction;
        }

        /// <summary>
        /// Создает клон данного объекта
        /// <example>
        /// <code>
        /// var m = new DegradationModel();
        /// var c = m.Clone();
        /// </code>
        /// </example>
        /// </summary>
        /// <returns>
        /// Возвращает клон данного объекта
        /// </returns>
        public virtual object Clone()
        {
            // Uses reflection, so every subclass needs a public constructor taking (sample, trend
            // function, rvariate, count). The sample and the trend function are shared, not copied.
            DegradationModel clone = (DegradationModel)Activator.CreateInstance(GetType(), new object[] { this.Sample, TFunction, (RVContinuous)Rvariate.Clone(), TrendParameters.Length });

            for (int i = 0; i < TrendParameters.Length; ++i)
            {
                clone.TrendParameters[i].Value = TrendParameters[i].Value;
                clone.TrendParameters[i].IsEstimated = TrendParameters[i].IsEstimated;
            }

            return clone;
        }
    }
}
