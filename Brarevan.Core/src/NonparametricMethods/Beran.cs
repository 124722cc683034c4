/*
 * Computes Beran's kernel-weighted Kaplan–Meier estimate of the conditional survival S(t | x).
 * Each call weights the sample by kernel distance to x and normalises the weights to sum 1. It
 * then multiplies 1 − c_i/Σ_{j≥i} c_j over complete observations with value up to t. The scalar
 * overload uses each observation's first stress component; the vector overload uses its plan
 * group's first stress.
 */
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.NonparametricMethods
{
    public sealed class Beran
    {
        #region Fields

        readonly Sample<ObservationWithCovariate> _sample;
        readonly double _bn;
        readonly IKernelFunction _kernel;

        #endregion

        #region .ctor

        /// <summary>
        /// Sorts the caller's sample in place. The estimation loops stop at the first Value above
        /// t, which assumes Sort leaves values ascending.
        /// </summary>
        public Beran(Sample<ObservationWithCovariate> sample, IKernelFunction kernel, double bn)
        {
            _sample = sample;
            _sample.Sort();
            _kernel = kernel;
            _bn = bn;
        }

        #endregion

        #region Methods

        public double NonParametricEstimation(double t, double x)
        {
            var cj = new double[_sample.Size];
            double sum = 0;

            // xmax is the largest of x and every observation's first covariate. Dividing by
            // bn·xmax makes the bandwidth relative to the covariate scale.
            double xmax = x;
            for (int i = 0; i < _sample.Size; i++)
            {
                ObservationWithCovariate obs = _sample[i];
                if (obs.Stresses[0].X[0] > xmax)
                    xmax = obs.Stresses[0].X[0];
            }

            for (int i = 0; i < _sample.Size; i++)
            {
                ObservationWithCovariate obs = _sample[i];
                cj[i] = _kernel.K((x - obs.Stresses[0].X[0])/(_bn*xmax));
                sum += cj[i];
            }
            for (int i = 0; i < cj.Length; i++)
            {
                cj[i] /= sum;
            }

            // Example: three complete observations weighted 1/3 each, with t beyond all of them,
            // give (1 − 1/3)(1 − 1/2)(1 − 1) = 0. If every kernel weight is zero, the normalised
            // weights are NaN, no factor passes hatCj > 0, and 1 is returned.
            double hatS = 1;
            for (int i = 0; i < _sample.Size && _sample[i].Value <= t; i++)
            {
                if (_sample[i].Type == ObservationType.Complete)
                {
                    double hatCj = 0;
                    // The weights from i onward form the weighted risk set, so tied values placed
                    // later still count as at risk.
                    for (int j = i; j < _sample.Size; j++)
                    {
                        hatCj += cj[j];
                    }

                    if (hatCj > 0)
                        hatS *= 1 - cj[i]/hatCj;
                }
            }
            return hatS;
        }

        public double NonParametricEstimation(double t, Vector x)
        {
            var cj = new double[_sample.Size];
            double sum = 0;
            // stress[k] becomes the largest of x[k] and every group's k-th stress component. Each
            // coordinate is divided by it before the Euclidean distance is taken.
            var stress = new double[x.Size];
            for (int k = 0; k < x.Size; k++)
                stress[k] = x[k];
            for (int i = 0; i < _sample.Size; i++)
            {
                ObservationWithCovariate obs = _sample[i];
                if (obs != null)
                {
                    for (int k = 0; k < x.Size; k++)
                        if (obs.Plan.Groups[obs.GroupNumber].Stresses[0].X[k] > stress[k])
                            stress[k] = obs.Plan.Groups[obs.GroupNumber].Stresses[0].X[k];
                }
                
            }
            for (int i = 0; i < _sample.Size; i++)
            {
                ObservationWithCovariate obs = _sample[i];
                // Null entries keep weight 0 and add nothing to sum.
                if (obs != null)
                {
                    double r = 0;
                    for (int k = 0; k < x.Size; k++)
                        r += (x[k]/(stress[k]) - obs.Plan.Groups[obs.GroupNumber].Stresses[0].X[k]/(stress[k]))*(x[k]/(stress[k]) - obs.Plan.Groups[obs.GroupNumber].Stresses[0].X[k]/(stress[k]));
                    r = System.Math.Sqrt(r);
                    cj[i] = _kernel.K(r / _bn);
                    sum += cj[i];
                }
            }
            for (int i = 0; i < cj.Length; i++)
            {
                cj[i] /= sum;
            }

            double hatS = 1;
            for (int i = 0; i < _sample.Size && _sample[i].Value <= t; i++)
            {
                if (_sample[i].Type == ObservationType.Complete)
                {
                    double hatCj = 0;
                    for (int j = i; j < _sample.Size; j++)
                    {
                        hatCj += cj[j];
                    }

                    if (hatCj > 0)
                        hatS *= 1 - cj[i] / hatCj;
                }
            }
            return hatS;
        }

        #endregion
    }
}
