/*
 * Abstract base for a semiparametric model with covariates. It holds a sample, the sample's plan,
 * a covariate function and an array of regression coefficients. Coefficients are moved into an
 * optimizer's variables and starting point, written back from a solution vector, and read out as a
 * vector; derived models supply the reliability and cumulative hazard functions. Derivatives by a
 * coefficient are taken numerically by shifting that coefficient in place and restoring it. Save
 * writes an XML description plus a separate sample file, and Open and Copy rebuild a model by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;

namespace Brarevan.Core
{
    /// <summary>
    /// Полупараметрическая модель с ковариатами: функция надежности зависит от ковариаты через
    /// ковариатную функцию с коэффициентами регрессии. Базовый класс параметрических моделей.
    /// </summary>
    public abstract class SemiparametricModel : IParameters, ICloneable
    {
        /// <summary>
        /// Название модели
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Выборка, по которой строится модель
        /// </summary>
        public Sample<ObservationWithCovariate> Sample { get; private set; }

        /// <summary>
        /// Ковариатная функция
        /// </summary>
        public ICovariateFunction CovariateFunction { get; private set; }

        /// <summary>
        /// План эксперимента выборки
        /// </summary>
        public PlanExperiment Plan { get; private set; }

        /// <summary>
        /// Коэффициенты регрессии
        /// </summary>
        public Parameter[] RegressParameters { get; private set; }

        /// <summary>
        /// Функция правдоподобия, по которой оцениваются параметры модели
        /// </summary>
        public OptimizableFunction LikelihoodFunction { get; protected set; }

        /// <summary>
        /// Приращение параметра при численном дифференцировании
        /// </summary>
        protected double Delta { get; private set; }

        /// <summary>
        /// Open and Copy build derived models through Activator.CreateInstance with the arguments
        /// (sample, covariate function, count), so every derived class needs a public constructor
        /// with this signature.
        /// </summary>
        protected SemiparametricModel(Sample<ObservationWithCovariate> sample, ICovariateFunction covariateFunction, int parametersCount)
        {
            if (sample == null) throw new ArgumentNullException("sample");
            if (covariateFunction == null) throw new ArgumentNullException("covariateFunction");

            Sample = sample;
            CovariateFunction = covariateFunction;
            // All observations of a sample share one plan.
            Plan = sample.Size > 0 ? sample[0].Plan : null;
            // Step used by FirstDerivative on both sides of the current coefficient value.
            Delta = 1e-5;
            RegressParameters = new Parameter[parametersCount];
            for (int i = 0; i < parametersCount; i++)
            {
                // Every coefficient starts at value 0 and is marked as estimated; callers change
                // IsEstimated and the bounds afterwards.
                RegressParameters[i] = new Parameter(0, RegressParameterName(i)) { IsEstimated = true };
            }
        }

        #region Параметры

        public virtual List<Parameter> ParametersList
        {
            // A new list is built on each call, so adding to or removing from it leaves
            // RegressParameters unchanged.
            get { return RegressParameters.ToList(); }
        }

        public virtual Parameter[] Parameters
        {
            // Returns the array itself, not a copy.
            get { return RegressParameters; }
        }

        /// <summary>
        /// Конвертирует коэффициенты регрессии в переменные оптимизатора
        /// </summary>
        public virtual void ParametersToOptimizableVariables<T>(Optimizator optimizator, Sample<T> sample) where T : Observation, new()
        {
            if (optimizator == null) throw new ArgumentNullException("optimizator");
            if (sample == null) throw new ArgumentNullException("sample");

            // A starting point the optimizer already has is kept; only when X0 is null is a new
            // vector of coefficient length created and filled below.
            var needUpdate = optimizator.X0 == null;
            if (needUpdate) optimizator.X0 = new Vector(RegressParameters.Length);

            // One variable is appended per coefficient in array order, so variable i and X0[i]
            // both refer to coefficient i.
            for (var i = 0; i < RegressParameters.Length; i++)
            {
                // As in ParametricModel, a coefficient that is not estimated keeps its slot as a
                // constant.
                if (RegressParameters[i].IsEstimated == false)
                {
                    optimizator.Function.Variables.Add(new Variable(VariableType.Constant));
                    if (needUpdate) optimizator.X0[i] = RegressParameters[i].Value;
                }
                else
                {
                    // An estimated coefficient may range from its LeftBound, included, up to its
                    // RightBound, excluded, and starts from InitialEstimate.
                    var d = new ContinuousDomain(new Expression(RegressParameters[i].LeftBound),
                        BoundType.Closed, new Expression(RegressParameters[i].RightBound), BoundType.UnClosed);
                    optimizator.Function.Variables.Add(new Variable(VariableType.Continuous, d));
                    if (needUpdate) optimizator.X0[i] = RegressParameters[i].InitialEstimate();
                }
            }
        }

        public virtual void ApplyParameters(Vector x)
        {
            if (x == null) throw new ArgumentNullException("x");
            // Every coefficient is overwritten, including those not estimated, so x must carry
            // their fixed values in the same positions as ParametersToVector gives them.
            if (x.Size != RegressParameters.Length) throw new ArgumentException(@"Vector.Size != RegressParameters.Length");

            for (var i = 0; i < RegressParameters.Length; i++)
            {
                RegressParameters[i].Value = x[i];
            }
        }

        public virtual Vector ParametersToVector()
        {
            // The inverse of ApplyParameters: position i holds coefficient i.
            var vec = new Vector(RegressParameters.Length);
            for (var i = 0; i < RegressParameters.Length; i++)
            {
                vec[i] = RegressParameters[i].Value;
            }
            return vec;
        }

        public virtual string ParameterName(int i)
        {
            return RegressParameterName(i);
        }

        /// <summary>
        /// The name is recomputed from the covariate function on each call; with three coefficients
        /// and no free term the names are β1, β2 and β3.
        /// </summary>
        private string RegressParameterName(int i)
        {
            // Coefficients are numbered from β0 when the covariate function has a free term.
            return string.Format("β{0}", i + (CovariateFunction.IsHaveFreeTerm ? 0 : 1));
        }

        public virtual string ParametersToString(string separator = ", ")
        {
            return RegressParametersToString(separator);
        }

        public string RegressParametersToString(string separator)
        {
            // Convert.ToString formats each value with the current culture, so the decimal
            // separator depends on system settings.
            return string.Join(separator, RegressParameters.Select(p => string.Format("{0} = {1}", p.Name, Convert.ToString(p.Value))));
        }

        #endregion

        #region Функции модели

        public abstract Sample<ObservationWithCovariate> CreateSample();

        public abstract Sample<ObservationWithCovariate> CreateSample(int[] countObs);

        public abstract Sample<Observation> ResidualSample();

        public abstract RVContinuous ResidualsLimitingDistribution();

        public abstract Matrix FisherMatrix();

        /// <summary>
        /// Накопленная функция интенсивности отказов
        /// </summary>
        public abstract double H(ObservationWithCovariate obs);

        /// <summary>
        /// Функция надежности
        /// </summary>
        public abstract double S(ObservationWithCovariate obs);

        /// <summary>
        /// Обратная функция надежности для ковариаты <paramref name="covariate"/>
        /// </summary>
        public abstract double SInv(double alpha, Covariate covariate);

        public double S(double t, Covariate covariate)
        {
            // The time and covariate are wrapped into an observation whose plan has a single group
            // under constant stress.
            return S(CreateObservation(t, covariate));
        }

        public double H(double t, Covariate covariate)
        {
            return H(CreateObservation(t, covariate));
        }

        /// <summary>
        /// Производная от функции надежности по коэффициенту регрессии
        /// </summary>
        public virtual double dS(int parameter, ObservationWithCovariate obs)
        {
            return FirstDerivative(S, parameter, obs);
        }

        /// <summary>
        /// Производная от накопленной функции интенсивности по коэффициенту регрессии
        /// </summary>
        public virtual double dH(int parameter, ObservationWithCovariate obs)
        {
            return FirstDerivative(H, parameter, obs);
        }

        /// <summary>
        /// Наблюдение в момент <paramref name="t"/> под постоянной нагрузкой <paramref name="covariate"/>
        /// </summary>
        protected ObservationWithCovariate CreateObservation(double t, Covariate covariate)
        {
            // A new one-group plan is built on every call, and the observation points to group 0
            // of it, which is that group.
            var group = new GroupPlan();
            group.AddStress(covariate);
            var plan = new PlanExperiment();
            plan.Groups.Add(group);
            return new ObservationWithCovariate(t, plan, 0);
        }

        /// <summary>
        /// Численное дифференцирование функции по коэффициенту регрессии
        /// </summary>
        protected double FirstDerivative(Func<ObservationWithCovariate, double> function, int parameter, ObservationWithCovariate obs)
        {
            if (obs == null) throw new ArgumentNullException("obs");
            if (parameter < 0 || parameter >= RegressParameters.Length) throw new ArgumentOutOfRangeException("parameter");

            // Central difference (g(β+δ) − g(β−δ)) / 2δ on the live coefficient; for g = β² at β =
            // 1 it gives (1.00002 − 0.99998) × 0.5 / 1e-5 = 2.
            var p = RegressParameters[parameter].Value;

            RegressParameters[parameter].Value = p - Delta;
            var v1 = function(obs);

            RegressParameters[parameter].Value = p + Delta;
            var v2 = function(obs);

            // Restoring the value matters: without it the model would keep the shifted coefficient
            // after the call.
            RegressParameters[parameter].Value = p;

            return 0.5 * (v2 - v1) / Delta;
        }

        #endregion

        #region Открытие, сохранение, клонирование

        /// <summary>
        /// Открывает модель из файла. Для файла параметрической модели возвращает null: его
        /// читает <see cref="ParametricModel.Open"/>.
        /// </summary>
        [CanBeNull]
        public static SemiparametricModel Open(string fileName)
        {
            // Reads the XML written by Save: the model type, the sample file name, the covariate
            // function type and the coefficient values.
            XElement modelElement = XElement.Load(fileName);
            // Only a parametric model saves its distribution beside the sample.
            if (modelElement.Element("RVariate") != null) return null;

            Type type = Type.GetType(modelElement.Attribute("Type").Value);
            string dir = Path.GetDirectoryName(fileName);
            // The sample file name is taken relative to the model file's folder, so the two files
            // must stay side by side.
            var sample = Sample<ObservationWithCovariate>.Open(Path.Combine(dir, modelElement.Element("Sample").Value));
            // The covariate function is created through its public parameterless constructor.
            var covariateFunction = Activator.CreateInstance(Type.GetType(modelElement.Element("CovariateFunction").Value));
            var values = modelElement.Element("Parameters").Elements().Select(p => (double)p).ToArray();

            // The coefficient count comes from the file; as the file holds only values, every
            // coefficient is left marked as estimated by the constructor.
            var model = (SemiparametricModel)Activator.CreateInstance(type, sample, covariateFunction, values.Length);
            for (var i = 0; i < values.Length; i++)
            {
                model.RegressParameters[i].Value = values[i];
            }
            return model;
        }

        /// <summary>
        /// Сохраняет модель в файл, а выборку - в файл рядом с ним
        /// </summary>
        public virtual void Save(string fileName)
        {
            string dir = Path.GetDirectoryName(fileName);
            // For a model file "m.xml" the sample goes beside it as "m.Sample" followed by
            // Constants.SampleWithCovariateExtension.
            string sampleFileName = string.Format("{0}.Sample{1}", Path.GetFileNameWithoutExtension(fileName), Constants.SampleWithCovariateExtension);

            Sample.Save(Path.Combine(dir, sampleFileName));

            // The type names are full names without an assembly, as Open passes them to
            // Type.GetType.
            XElement modelElement = new XElement("Model",
                new XAttribute("Type", GetType().FullName),
                new XElement("Sample", sampleFileName),
                new XElement("CovariateFunction", CovariateFunction.GetType().FullName),
                new XElement("Parameters", RegressParameters.Select(p => new XElement("Parameter", p.Value)))
                );

            modelElement.Save(fileName);
        }

        public virtual object Clone()
        {
            // The clone works on the same sample object as this model.
            return Copy(Sample);
        }

        /// <summary>
        /// Копирование модели для новой выборки
        /// </summary>
        public virtual SemiparametricModel Copy(Sample<ObservationWithCovariate> sample)
        {
            // The new model shares this model's covariate function object; coefficient values and
            // IsEstimated flags are copied one by one, while bounds stay as the constructor sets
            // them.
            var m = (SemiparametricModel)Activator.CreateInstance(GetType(), sample, CovariateFunction, RegressParameters.Length);
            for (var i = 0; i < RegressParameters.Length; i++)
            {
                m.RegressParameters[i].Value = RegressParameters[i].Value;
                m.RegressParameters[i].IsEstimated = RegressParameters[i].IsEstimated;
            }
            return m;
        }

        public override string ToString()
        {
            // For example, "Name (covariate function name): β0 = 1.5, β1 = 0.2".
            return string.Format("{0} ({1}): {2}", Name, CovariateFunction.Name, ParametersToString());
        }

        #endregion
    }
}
