/*
 * Joins a continuous random variate (the distribution parameters) with the regression coefficients
 * kept by SemiparametricModel into one parameter set. The set is always ordered with the variate's
 * parameters first and the coefficients after them, and the vector, naming, optimizer and
 * derivative methods all rely on that order. Derivatives with respect to distribution parameters
 * are taken here by central differences that briefly change the variate's parameter values in
 * place; any higher index is handed to the base class. Open and Save store the model as XML next
 * to separate sample and variate files, and Open, Clone and Copy all rebuild the model through a
 * constructor taking (sample, covariate function, variate, int).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;

namespace Brarevan.Core
{
    public abstract class ParametricModel : SemiparametricModel
    {
        /// <summary>
        /// The distribution whose parameters form the first block of the model's parameter vector;
        /// derived classes may replace it through the protected setter.
        /// </summary>
        public RVContinuous Rvariate { get; protected set; }

        public Dictionary<ParameterType, RVParameter> RVParameters
        {
            // Returns the variate's own dictionary, so setting a Value through it changes the
            // distribution itself, which FirstDerivative relies on.
            get { return Rvariate.Parameters; }
        }

        public abstract Sample<ObservationWithCovariate> CensoredToCompleteRandom();

        public abstract SemiparametricModel ParametricToSemiparametric(Sample<ObservationWithCovariate> sample);

        protected ParametricModel(Sample<ObservationWithCovariate> sample, ICovariateFunction covariateFunction, RVContinuous rvariate, int parametersCount) :
            base(sample, covariateFunction, parametersCount)
        {
            // Checked up front because nearly every member below dereferences Rvariate.
            if (rvariate == null) throw new ArgumentNullException("rvariate");

            Rvariate = rvariate;
        }

        public override List<Parameter> ParametersList { 
            get {
                // Distribution parameters come first and regression coefficients after them,
                // matching the index layout used by ApplyParameters and ParametersToVector.
                return Rvariate.ParametersList.Concat(RegressParameters).ToList();
            }
        }

        public override Parameter[] Parameters 
        {
            get
            {
                return Rvariate.ParametersList.Concat(RegressParameters).ToArray();
            }
        }

        public override string ParametersToString(string separator = ", ")
        {
            // The separator is used both inside each part and between the two parts, so ", " gives
            // the distribution text, then ", ", then the coefficients.
            return string.Format("{0}{1}{2}",
                                 Rvariate.ParametersToString(ParameterType.Scale, separator),
                                 separator, RegressParametersToString(separator)
                );
        }

        /// <summary>
        /// Плотность распределения
        /// </summary>
        public double f(double t, Covariate covariate)
        {
            // Wraps the time and covariate into an observation so that the abstract overload does
            // the actual work; h and the df and dh overloads below use the same pattern.
            return f(CreateObservation(t, covariate));
        }

        public abstract double f(ObservationWithCovariate obs);

        /// <summary>
        /// Функция интенсивности отказов
        /// </summary>
        public double h(double t, Covariate covariate)
        {
            return h(CreateObservation(t, covariate));
        }

        public abstract double h(ObservationWithCovariate obs);

        /// <summary>
        /// Численное дифференцирование функции по параметру 
        /// </summary>
        protected double FirstDerivative(Func<ObservationWithCovariate, double> function, ParameterType parameter, ObservationWithCovariate obs)
        {
            if (obs == null) throw new ArgumentNullException("obs");
            // Only parameters that the current variate actually has can be varied.
            if (!(RVParameters.ContainsKey(parameter))) throw new ArgumentOutOfRangeException("parameter");

            // Central difference: the parameter is moved to p − Delta and then to p + Delta, and
            // the function is evaluated at each. For example, if p were 2 and Delta were 0.001,
            // the values at 1.999 and 2.001 are divided by 0.002.
            var p = RVParameters[parameter].Value;

            RVParameters[parameter].Value = p - Delta;
            var v1 = function(obs);

            RVParameters[parameter].Value = p + Delta;
            var v2 = function(obs);

            // Restores the original value so the model is left as it was found; the function reads
            // the parameter through shared state, not through an argument.
            RVParameters[parameter].Value = p;

            return 0.5 * (v2 - v1) / Delta;
        }

        /// <summary>
        /// Производная от функции выживаемости по параметру
        /// </summary>
        public override double dS(int parameter, ObservationWithCovariate obs)
        {
            // Indices below the count of distribution parameters are cast directly to
            // ParameterType, so the enum values must match positions 0, 1 and so on. Higher
            // indices are shifted down: with two distribution parameters, index 3 goes to
            // regression coefficient 1 in the base class.
            var RVarParamCount = RVParameters.Count;

            if (parameter < RVParameters.Count)
                return FirstDerivative(S, (ParameterType) parameter, obs);

            return base.FirstDerivative(S, parameter - RVarParamCount, obs);

        }

        /// <summary>
        /// Производная от функции интенсивности отказов по параметру
        /// </summary>
        public override double dH(int parameter, ObservationWithCovariate obs)
        {
            var RVarParamCount = RVParameters.Count;

            if (parameter < RVarParamCount)
                return FirstDerivative(H, (ParameterType)parameter, obs);

            return base.FirstDerivative(H, parameter - RVarParamCount, obs);
        }

        /// <summary>
        /// Uses the same index split as dS and dH, applied to the density.
        /// </summary>
        public virtual double df(int parameter, ObservationWithCovariate obs)
        {
            var RVarParamCount = RVParameters.Count;
            if (parameter < RVarParamCount)
                return FirstDerivative(f, (ParameterType)parameter, obs);

            return base.FirstDerivative(f, parameter - RVarParamCount, obs);
        }
        public double df(int parameter, double t, Covariate covariate)
        {
            return df(parameter, CreateObservation(t, covariate));
        }

        /// <summary>
        /// Uses the same index split, applied to the failure intensity.
        /// </summary>
        public virtual double dh(int parameter, ObservationWithCovariate obs)
        {
            var RVarParamCount = RVParameters.Count;

            if (parameter < RVarParamCount)
                return FirstDerivative(h, (ParameterType)parameter, obs);

            return base.FirstDerivative(h, parameter - RVarParamCount, obs);
        }

        public double dh(int parameter, double t, Covariate covariate)
        {
            return dh(parameter, CreateObservation(t, covariate));
        }

        #region Оптимизатор

        /// <summary>
        /// Конвертирует параметры модели в переменные оптимизатора
        /// </summary>
        public override void ParametersToOptimizableVariables<T>(Optimizator optimizator, Sample<T> sample)
        {
            if (optimizator == null) throw new ArgumentNullException("optimizator");
            if (sample == null) throw new ArgumentNullException("sample");
            // Records whether X0 was empty before the variate registers its own variables, because
            // the code below expects that call to have filled X0 with the variate's starting
            // values.
            var needUpdate = optimizator.X0 == null;
            Rvariate.ParametersToOptimizableVariables(optimizator, sample);

            Vector rvX0 = null;
            if (needUpdate) 
            {
                 // Copies the variate's starting values into a longer vector that leaves room for
                 // one slot per regression coefficient.
                 rvX0 = new Vector(optimizator.X0);
                optimizator.X0 = new Vector(Rvariate.Dimension + RegressParameters.Length);
                for (var i = 0; i < Rvariate.Dimension; i++)
                {
                    optimizator.X0[i] = rvX0[i];
                }
            }
            // Adds one optimizer variable for each coefficient, in coefficient order, after the
            // variate's variables, so optimizer positions match ApplyParameters.
            for (var i = 0; i < RegressParameters.Length; i++)
            {
                if (RegressParameters[i].IsEstimated == false)
                {
                    // A coefficient that is not estimated becomes a constant variable, and its
                    // current value is used as the start.
                    optimizator.Function.Variables.Add(new Variable(VariableType.Constant)); //beta (константа)
                    if (needUpdate)
                    {
                        optimizator.X0[Rvariate.Dimension + i] = RegressParameters[i].Value;
                    }
                }
                else
                {
                    // An estimated coefficient may take values from its left bound, which is
                    // included, up to its right bound, which is excluded; it starts from
                    // InitialEstimate.
                    var d = new ContinuousDomain(new Expression(RegressParameters[i].LeftBound),
                        BoundType.Closed, new Expression(RegressParameters[i].RightBound), BoundType.UnClosed);
                    optimizator.Function.Variables.Add(new Variable(VariableType.Continuous, d)); //beta
                    if (needUpdate)
                    {
                        optimizator.X0[Rvariate.Dimension + i] = RegressParameters[i].InitialEstimate();
                    }
                }
            }
        }

        /// <summary>
        /// Применяет вектор параметров к модели
        /// </summary>
        public override void ApplyParameters(Vector x)
        {
            if (x == null) throw new ArgumentNullException("x");
            // The vector must hold exactly the distribution parameters followed by the
            // coefficients, for example 2 + 3 = 5 entries.
            if (x.Size != RVParameters.Count + RegressParameters.Length) throw new ArgumentException(@"Vector.Size != RVParameters.Count + RegressParameters.Length");

            for (var i = 0; i < Rvariate.Dimension; i++)
            {
                Rvariate[(ParameterType) i] = x[i];
            }
            //обновляем коэффициенты регрессии
            for (var i = 0; i < RegressParameters.Length; i++)
            {
                RegressParameters[i].Value = x[Rvariate.Dimension + i];
            }
        }

        /// <summary>
        /// Все параметры модели в виде вектора
        /// </summary>
        public override Vector ParametersToVector()
        {
            Vector vec = new Vector(Rvariate.Dimension + RegressParameters.Length);
            for (var i = 0; i < Rvariate.Dimension; i++)
            {
                vec[i] = Rvariate[(ParameterType) i];
            }
            for (var i = 0; i < RegressParameters.Length; i++)
            {
                vec[Rvariate.Dimension + i] = RegressParameters[i].Value;
            }

            return vec;
        }

        /// <summary>
        /// Gives display names in the same index order: θ1, θ2 and so on for distribution
        /// parameters. Coefficients are numbered from β0 when the covariate function has a free
        /// term and from β1 otherwise. With a Dimension of 2, index 2 is β0 or β1 accordingly.
        /// </summary>
        public override string ParameterName(int i)
        {
            if (i < Rvariate.Dimension)
            {
                return string.Format("θ{0}", (i + 1));
            }

            return string.Format("β{0}", i - Rvariate.Dimension + (CovariateFunction.IsHaveFreeTerm?0:1));
        }

        /// <summary>
        /// Returns only the coefficient block, without the distribution parameters.
        /// </summary>
        public Vector RegressParametersToVector()
        {
            Vector vec = new Vector(RegressParameters.Length);
            for (var i = 0; i < RegressParameters.Length; i++)
            {
                vec[i] = RegressParameters[i].Value;
            }

            return vec;
        }

        #endregion

        #region Открытие, сохранение, клонирование, сравнение

        /// <summary>
        /// Открывает модель из файла
        /// </summary>
        [CanBeNull]
        public static ParametricModel Open(string fileName)
        {
            // Expects the layout written by Save: a Type attribute and Sample, RVariate,
            // CovariateFunction and Parameters elements. The file names are resolved relative to
            // the model file's directory.
            XElement modelElement = XElement.Load(fileName);

            Type type = Type.GetType(modelElement.Attribute("Type").Value);
            string dir = Path.GetDirectoryName(fileName);
            string sampleFileName = modelElement.Elements("Sample").First().Value;
            string rvFileName = modelElement.Elements("RVariate").First().Value;

            Sample<ObservationWithCovariate> sample = Sample<ObservationWithCovariate>.Open(Path.Combine(dir, sampleFileName));
            RVariate rv = RVariate.Open(Path.Combine(dir, rvFileName));
            Type covariateType = Type.GetType(modelElement.Elements("CovariateFunction").First().Value);
            // The covariate function type needs a public parameterless constructor.
            object covariateFunction = covariateType.GetConstructor(Type.EmptyTypes).Invoke(new object[0]);

            var pElements = modelElement.Elements("Parameters").Elements();
            var coefficientCount = pElements.Count();

            var argTypes = new[] { typeof(Sample<ObservationWithCovariate>), typeof(ICovariateFunction), typeof(RVContinuous), typeof(int) };
            var args = new object[] { sample, covariateFunction, rv, coefficientCount };

            // Returns null when the stored model type has no constructor with the four-argument
            // signature.
            var constructor = type.GetConstructor(argTypes);
            if (constructor == null) return null;

            var model = (ParametricModel)constructor.Invoke(args);
            for (var i = 0; i < coefficientCount; i++)
            {
                // The number of Parameter elements sets the coefficient count. Values are parsed
                // with the invariant culture, which matches how XElement writes doubles in Save.
                model.RegressParameters[i].Value = System.Convert.ToDouble(pElements.ElementAt(i).Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            return model;
        }

        /// <summary>
        /// Сохраняет модель в файл
        /// </summary>
        public override void Save(string fileName)
        {
            string dir = Path.GetDirectoryName(fileName);
            string fname = Path.GetFileNameWithoutExtension(fileName);
            // The companion files are named after the model file; for example, "m.xml" gives
            // "m.Sample" and "m.RVariate", each followed by its extension constant.
            string sampleFileName = string.Format("{0}.Sample{1}", fname, Constants.SampleWithCovariateExtension);
            string rvFileName = string.Format("{0}.RVariate{1}", fname, Constants.DistributionExtension);

            Sample.Save(Path.Combine(dir, sampleFileName));
            Rvariate.Save(Path.Combine(dir, rvFileName)); //всегда сохраняем рандомизатор вместе с моделью

            // Only the bare companion file names are stored, so the three files must stay in the
            // same directory for Open to find them.
            XElement modelElement = new XElement("Model",
                new XAttribute("Type", GetType().FullName),
                new XElement("Sample", sampleFileName),
                new XElement("RVariate", rvFileName),
                new XElement("CovariateFunction", CovariateFunction.GetType().FullName),
                new XElement("Parameters", RegressParameters.Select(p => new XElement("Parameter", p.Value)))
                );

            modelElement.Save(fileName);
        }

        /// <summary>
        /// Клонирование модели
        /// </summary>
        public override object Clone()
        {
            // The new model gets a clone of the variate, and each coefficient's value and
            // estimation flag are copied one by one.
            var m = (ParametricModel)Activator.CreateInstance(GetType(), Sample, CovariateFunction, Rvariate.Clone(), RegressParameters.Length);
            for (var i = 0; i < RegressParameters.Length; i++)
            {
                m.RegressParameters[i].Value = RegressParameters[i].Value;
                m.RegressParameters[i].IsEstimated = RegressParameters[i].IsEstimated;
            }
            return m;
        }

        /// <summary>
        /// Копирование модели для новой выборки
        /// </summary>
        public override SemiparametricModel Copy(Sample<ObservationWithCovariate> sample)
        {
            // Works like Clone but binds the new model to the given sample.
            var m = (ParametricModel)Activator.CreateInstance(GetType(), sample, CovariateFunction, Rvariate.Clone(), RegressParameters.Length);
            for (var i = 0; i < RegressParameters.Length; i++)
            {
                m.RegressParameters[i].Value = RegressParameters[i].Value;
                m.RegressParameters[i].IsEstimated = RegressParameters[i].IsEstimated;
            }
            return m;
        }

        public bool Equals(ParametricModel other)
        {
            if (ReferenceEquals(null,other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Two models are equal only if the base part is equal and their variates compare
            // equal.
            return base.Equals(other) && Equals(other.Rvariate, Rvariate);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as ParametricModel);
        }

        public override int GetHashCode()
        {
            // Mixes the base hash with the variate's hash so that models equal under Equals hash
            // alike.
            return base.GetHashCode() * 397 ^ Rvariate.GetHashCode();
        }

        public static bool operator ==(ParametricModel left, ParametricModel right)
        {
            // The static object.Equals handles null operands before it calls the overridden
            // Equals.
            return Equals(left, right);
        }

        public static bool operator !=(ParametricModel left, ParametricModel right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // The layout of the text comes from the resource format string, which receives the
            // model, covariate function and variate names and the parameter list.
            return string.Format(Resources.ParametricModelToString, Name, CovariateFunction.Name, Rvariate.Name, ParametersToString());
        }

        #endregion
    }
}
