using System;
using Brarevan.Core.Models.HypProportObservations;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.RandomGeneratorWrapper;

namespace Brarevan.Core.ParametersTests
{
    public class PTLikelihoodRatio : ParametersTest
    {
        private readonly Func<Vector, double> _likelihoodFunction;
        private readonly Func<Vector> _parametersToVector;
        private readonly Vector _zeroBeta;

        public override double Statistic()
        {
            // Tests against the stored null vector.
            return Statistic(_zeroBeta);
        }

        public override double Statistic(Vector beta0)
        {
            var beta = _parametersToVector();
            // Twice the log-likelihood at the fitted parameters minus that at beta0; it is zero
            // when beta0 equals the current estimate.
            return 2 * (-_likelihoodFunction(beta0) + _likelihoodFunction(beta));
        }
    }
}
