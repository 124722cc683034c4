/*
 * Likelihood ratio statistic for either a law fitted to a sample or a semiparametric model: twice
 * the log-likelihood at the current parameter vector minus that at a reference vector. The
 * reference defaults to a zero vector of the same size.
 */
using System;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.RandomGeneratorWrapper;
using Brarevan.Core.TestStatistics;

namespace Brarevan.Core.ParametersTests
{
    public class PTLikelihoodRatio : ParametersTest
    {
        private readonly Func<Vector, double> _likelihoodFunction;
        private readonly Func<Vector> _parametersToVector;
        private readonly Vector _zeroBeta;

        public PTLikelihoodRatio(Sample<Observation> sample, RVariate rvariate) : base(sample, rvariate)
        {
            // The log-likelihood of the law on the sample; evaluating it applies the vector to
            // the law, and Statistic evaluates the fitted vector last, so the law keeps it.
            _likelihoodFunction = new TSMaximumLikelihood(Sample, Rvariate).Function;
            _parametersToVector = Rvariate.ParametersToVector;
            _zeroBeta = new Vector(Rvariate.Dimension);
        }

        public PTLikelihoodRatio(SemiparametricModel model) : base(model)
        {
            _likelihoodFunction = SemiparametricModel.LikelihoodFunction.Function;
            _parametersToVector = SemiparametricModel.ParametersToVector;
            _zeroBeta = new Vector(SemiparametricModel.ParametersToVector().Size);
        }

        public override double Statistic()
        {
            // Default null hypothesis: every parameter is zero.
            return Statistic(_zeroBeta);
        }

        public override double Statistic(Vector beta0)
        {
            // The current parameters are read before any likelihood call, because evaluating at
            // beta0 applies beta0 to the law. With log-likelihoods of -10 at beta and -13 at
            // beta0, the statistic is 6.
            var beta = _parametersToVector();
            return 2 * (-_likelihoodFunction(beta0) + _likelihoodFunction(beta));
        }
    }
}
