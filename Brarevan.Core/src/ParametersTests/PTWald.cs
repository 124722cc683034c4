/*
 * Computes Wald statistics comparing a fitted parameter vector with a hypothesised one, for a
 * variate fitted to a sample or for a semiparametric model. Each constructor stores delegates for
 * the parameter vector and the Fisher matrix, so both are re-evaluated on every call. The full
 * statistic is the quadratic form (θ − β0)·I·(θ − β0).
 */
using System;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.ParametersTests
{
    public class PTWald : ParametersTest
    {
        private readonly Func<Vector> _parametersToVector;
        private readonly Func<Matrix> _fisherMatrix;
        /// <summary>
        /// The null vector for the parameterless overloads: zeros, as long as the parameter vector.
        /// </summary>
        private readonly Vector _zeroBeta;

        public PTWald(Sample<Observation> sample, RVariate rvariate) : base(sample, rvariate)
        {
            _parametersToVector = Rvariate.ParametersToVector;
            _fisherMatrix = () => Rvariate.EstimateFisherMatrix(Sample);
            _zeroBeta = new Vector(Rvariate.Dimension);
        }

        public PTWald(SemiparametricModel model) : base(model)
        {
            _parametersToVector = SemiparametricModel.ParametersToVector;
            _fisherMatrix = SemiparametricModel.FisherMatrix;
            _zeroBeta = new Vector(SemiparametricModel.ParametersToVector().Size);
        }

        public override double Statistic()
        {
            return Statistic(_zeroBeta);
        }

        public override double Statistic(Vector beta0)
        {
            var diffPar = _parametersToVector() - beta0;
            var matrix = _fisherMatrix();
            return (diffPar) * (matrix * (diffPar));
        }

        public double[] ParameterStatistic()
        {
            return ParameterStatistic(_zeroBeta);
        }

        public double[] ParameterStatistic(Vector beta0)
        {
            var parameters = _parametersToVector();
            var statistics = new double[parameters.Size];

            // A Fisher matrix that cannot be inverted gives no variances, so its error is passed on.
            var covariance = _fisherMatrix().Inverted();

            // Each squared difference is divided by its variance from I⁻¹. Example: estimate 2,
            // beta0 0, variance 0.5 → 4/0.5 = 8.
            for (var i = 0; i < parameters.Size; i++)
                statistics[i] = (parameters[i] - beta0[i]) * (parameters[i] - beta0[i]) / covariance[i, i];
            return statistics;
        }
    }
}
