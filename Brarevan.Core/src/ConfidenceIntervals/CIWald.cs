/*
 * Confidence interval whose parameter test is a Wald test, built either from a sample and random
 * variate or from a semiparametric model; alpha goes to the base.
 */
using Brarevan.Core.ParametersTests;

namespace Brarevan.Core.ConfidenceIntervals
{
    public sealed class CIWald : ConfidenceInterval
    {
        public CIWald(Sample<Observation> sample, RVariate rvariate, double alpha)
            : base(sample, rvariate, alpha)
        {
            ParametersTest = new PTWald(sample, rvariate);
        }

        public CIWald(SemiparametricModel model, double alpha)
            : base(model, alpha)
        {
            ParametersTest = new PTWald(model);
        }
    }
}
