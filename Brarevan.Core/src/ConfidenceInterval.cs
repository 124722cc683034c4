using System;
using System.Linq;
using Brarevan.Core.ContinuousVariates;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;

namespace Brarevan.Core
{
    /// <summary>
    /// Предоставляет функциональные возможности доверительного интервала.
    /// </summary>
    public abstract class ConfidenceInterval
    {
        private readonly Sample<Observation> _sample;
        private readonly SemiparametricModel _model;
        private readonly RVariate _rvariate;
        private readonly double _alpha;
        private readonly Func<Vector> _parametersToVector;
        private readonly Parameter[] _parameters;

        #region конструкторы

        /// <summary>  
        /// Создает объект с параметрами выборки и случайной величины.
        /// </summary>
        /// <param name="sample">Выборка.</param> 
        /// <param name="rvariate">Случайная величина.</param>
        /// <param name="alpha">Уровень достоверности.</param>
        protected ConfidenceInterval(Sample<Observation> sample, RVariate rvariate, double alpha)
        {
            if (sample == null) throw new ArgumentNullException("sample");
            if (rvariate == null) throw new ArgumentNullException("rvariate");
            // alpha is the confidence level, accepted within [0,1] inclusive.
            if (alpha < 0 || alpha > 1) throw new ArgumentException("Уровень значимости должен быть от 0 до 1.", "alpha");

            _sample = sample;
            _rvariate = rvariate;
            _alpha = alpha;
            // The delegate is read again on each call, so it reflects the current parameter values
            // at that moment.
            _parametersToVector = rvariate.ParametersToVector;
            _parameters = rvariate.Parameters.Values.ToArray();
        }

        /// <summary>  
        /// Создает объект с параметрами выборки и случайной величины.
        /// </summary>
        /// <param name="model">Модель.</param> 
        /// <param name="alpha">Уровень достоверности.</param>
        protected ConfidenceInterval(SemiparametricModel model, double alpha)
        {
            if (model == null) throw new ArgumentNullException("model");
            if (alpha < 0 || alpha > 1) throw new ArgumentException("Уровень значимости должен быть от 0 до 1.", "alpha");
            _model = model;
            _alpha = alpha;
            _parametersToVector = _model.ParametersToVector;
            // NotRegularConfidenceInterval reads the size of the model's sample.
            _sample = new Sample<Observation>(new Wintellect.PowerCollections.BigList<Observation>(model.Sample));
            _parameters = model.Parameters;
            var parametricModel = model as ParametricModel;
            if (parametricModel != null)
            {
                // For a non-parametric semiparametric model _rvariate stays null.
                _rvariate = parametricModel.Rvariate;
            }
        }
        #endregion

        /// <summary>
        ///Вычисляет интервал. 
        /// </summary>
        public void CalculateIntervals()
        {
            for (int i = 0; i < _parameters.Length; i++)
            {
                // The array position is used as the parameter index, so it must match the
                // ParameterType order.
                _parameters[i].ConfidenceInterval = Interval(i);
            }
        }

        /// <summary>
        /// Возвращает интервал для параметра, значение которого не является регулярной статистикой.
        /// </summary>
        /// <param name="parameterType">Тип параметра.</param>
        private Interval NotRegularConfidenceInterval(ParameterType parameterType)
        {
            if (parameterType == ParameterType.Shift)
            {
                // Bounds from the distribution of the sample minimum: P(min > x) = (1-F(x))^n.
                double x1 = _rvariate.FInv(1 - Math.Pow(0.5 * (1 + _alpha), 1.0 / _sample.Size));
                double x2 = _rvariate.FInv(1 - Math.Pow(0.5 * (1 - _alpha), 1.0 / _sample.Size));

                // The bounds are ordered here because their order depends on alpha.
                return new Interval(Math.Min(x1, x2), Math.Max(x1, x2));

            }
            else
            {
                return new Interval(double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Возвращает интервал, которому принадлежит параметр с заданным уровнем доверия. 
        /// </summary>
        /// <param name="parameter">Номер параметра.</param>
        public Interval Interval(ParameterType parameter)
        {
            // The enum value is used directly as an array index, so _parameters must be in enum
            // order.
            if (_parameters[(int)parameter].IsEstimated && !_parameters[(int)parameter].IsRegular)
            {
                return NotRegularConfidenceInterval(parameter);
            }
            else return Interval((int)parameter);
        }

        /// <summary>
        /// Возвращает интервал, которому принадлежит параметр с заданным уровнем доверия. 
        /// </summary>
        /// <param name="parameter">Номер параметра.</param>
        public Interval Interval(int parameter)
        {
            if (!_parameters[parameter].IsEstimated)
            {
                // Parameters that are not estimated get a NaN interval instead of an exception.
                return new Interval(double.NaN, double.NaN);
            }
            else if (!_parameters[parameter].IsRegular)
            {
                return NotRegularConfidenceInterval((ParameterType)parameter);
            }
            else
            {

                // Degrees of freedom count only the regular estimated parameters.
                int l = _parameters.Count(p => p.IsEstimated && p.IsRegular);
                // A gamma distribution with scale 2 and shape l/2 is chi-square with l degrees of
                // freedom; e.g. l=2 and alpha=0.95 give a threshold of about 5.99.
                RVariate rv = new RVGamma(0, 2, l / 2.0);

                double x = rv.FInv(_alpha);
                return new Interval(InvS(x, 0, parameter), InvS(x, 1, parameter));
            }

        }

        /// <summary>
        /// Возвращает начальное значение параметра, по которому вычисляются статистики.
        /// </summary>
        /// <param name="x">Начальное приближение.</param>
        /// <param name="typeLimit">Тип предела 0 - Верхний, 1 - Нижний.</param>
        /// <param name="k">Номер параметра.</param>
        private double InitialApproximation(double x, int typeLimit, int k)
        {
            // Steps outward in growing exp(i) increments, starting at e^-2 ≈ 0.135, until the
            // statistic turns positive, which brackets the root.
            x = typeLimit == 0 ? x - 0.1 : x + 0.1;

            int i = -2;
            while (i < 20 && StatisticFunction(x, 0, k, typeLimit) <= 0)
            {
                x = typeLimit == 0 ? x - Math.Exp(i) : x + Math.Exp(i);
                i++;
            }
            // After 22 steps without the statistic turning positive it gives up and returns NaN.
            if (i == 20 && StatisticFunction(x, 0, k, typeLimit) <= 0) return double.NaN;
            
            return x;
        }


        /// <summary>
        /// Возвращает точки, равные пределам доверительного интервала. 
        /// </summary>
        /// <param name="t">Пороговое значение статистики критерия распределения χ в квадрате.</param>
        /// <param name="typeLimit">Тип предела 0 - Верхний, 1 - Нижний.</param>
        /// <param name="k">Номер параметра.</param>
        private double InvS(double t, int typeLimit, int k)
        {
             double h = 1e-10;

            double x = InitialApproximation(_parameters[k].Value, typeLimit, k);
			// When no bracket is found, the result falls back to the estimate ±0.1.
			if(Double.IsNaN(x)) return (typeLimit == 0 ? _parameters[k].Value - 0.1 : _parameters[k].Value + 0.1);
			var minleft = _parameters[k].Domain.Min;
			var maxright = _parameters[k].Domain.Max;
			if(x <= minleft) return minleft;
			if(x >= maxright) return maxright;

			double y = StatisticFunction(x, t, k, typeLimit);
			double yp = y;
            for (int i = 0; i < 300 && Math.Abs(y) > 0.00001; i++)
            {

                // Backward-difference Newton step; h grows tenfold while the slope is numerically
                // zero.
                double prime = (StatisticFunction(x, t, k, typeLimit) - StatisticFunction(x - h, t, k, typeLimit)) / h;
                while (Math.Abs(prime) < 0.00000000000000000000000000000000000000000001 && h < 10)
                {
                    h = h * 10;
                    prime = (StatisticFunction(x, t, k, typeLimit) - StatisticFunction(x - h, t, k, typeLimit)) / h;
                }
                double dx = -y / prime;
                double lambda = 1;
                // Halves the step until |S| falls below its previous value, at most 17 times.
                while (Math.Abs(StatisticFunction(x + lambda * dx, t, k, typeLimit)) > Math.Abs(yp) && lambda > 0.00001)
                    lambda /= 2.0;

                x = x + lambda * dx;
				// Iterates are clipped to the parameter domain, so a bound may equal the domain
				// limit.
				if(x <= minleft) return minleft;
				if(x >= maxright) return maxright;

                y = StatisticFunction(x, t, k, typeLimit);
                yp = y;

            }
            return x;
        }


        /// <summary>
        /// Возвращает значение статистики при заданном значении параметра и пороговому значению χ в квадрате.
        /// </summary>
        /// <param name="x">Значение параметра.</param>
        /// <param name="t">Пороговое значение статистики критерия распределения χ в квадрате </param>
        /// <param name="k">Номер параметра.</param>
        /// <param name="typeLimit">Тип предела 0 - Верхний, 1 - Нижний.</param> 
        private double StatisticFunction(double x, double t, int k, int typeLimit)
        {
            // Values outside the domain return a large negative number, which keeps the search
            // looking outward.
            if (!_parameters[k].Domain.IsCorrect(x)) return -Constants.BigValue;


            Vector vector = _parametersToVector();
            // Dividing by h = 0 makes the statistic infinite when x lies on the wrong side for
            // this limit.
            double h = (vector[k] > x ? 1 - typeLimit : typeLimit);
            vector[k] = x;
            return 1 / h * ParametersTest.Statistic(vector) - t;
        }

        /// <summary>
        /// Критерий на основании которого вычисляется доверительный интервал.
        /// </summary>
        protected ParametersTest ParametersTest;


    }


}
