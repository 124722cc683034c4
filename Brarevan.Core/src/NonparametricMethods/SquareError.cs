/*
 * Scores one candidate bandwidth, bn[0], for a kernel estimate of log lifetime from the first
 * covariate of the first stress, so an optimizer can minimise it over the single declared
 * variable. Function takes each observation out in turn and builds a kernel-weighted product-limit
 * sum from the others at that observation's covariate. It then averages the squared gaps to the
 * logged values. The nested loops over i, j, k and l make the cost grow roughly with the fourth
 * power of the sample size.
 */
using System;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;

namespace Brarevan.Core.NonparametricMethods
{
    public class SquareError : OptimizableFunction
    {
        private readonly Sample<ObservationWithCovariate> _sample;
        private readonly IKernelFunction _kernel;
        
        public SquareError(Sample<ObservationWithCovariate> sample, IKernelFunction kernel)
        {
            _sample = sample;
            _kernel = kernel;
            // Bandwidth is searched in (1e-6, 1000].
            var varDomainBN = new ContinuousDomain(1e-6, BoundType.Open, 1000, BoundType.Close);
            Variables.Add(new Variable(VariableType.Continuous, varDomainBN));
            
        }

        public override double Function(Vector bn)
        {
            // psi[i] is a leave-one-out kernel estimate of E[log T] at covariate x of observation
            // i.
            var psi = new double[_sample.Size];
            for (int i = 0; i < _sample.Size; i++)
            {
                psi[i] = 0;
            }
            for (int i = 0; i < _sample.Size; i++)
            {
                var xi = _sample[i];
                var x = xi.Stresses[0].X[0];
                // Keeps the remaining observations in their stored order; the weights below treat
                // later indices as the risk set, so the result depends on that order.
                var sampleI = new Sample<ObservationWithCovariate>();
                for (int j = 0; j < _sample.Size; j++)
                {
                    if (j != i)
                    {
                        sampleI.AddObservation(_sample[j]);
                    }
                }

                // Starting each weight at 1 makes the empty product 1, so the first complete
                // observation is unweighted.
                var pr = new double[sampleI.Size];
                for (int j = 0; j < sampleI.Size; j++)
                {
                    pr[j]=1;
                }
                for (int j = 0; j < sampleI.Size; j++)
                {
                    // Censored observations add no term of their own; they enter only through the
                    // kernel sums q, q1 and di.
                    if (sampleI[j].Type == ObservationType.Complete)
                    {
                        // Product over earlier complete observations forms a kernel-weighted
                        // survival weight for observation j.
                        for (int k = 0; k < j; k++)
                        {
                            if (sampleI[k].Type == ObservationType.Complete)
                            {
                                var q = 0d;
                                // q is the kernel mass of observations after k; adding k's own
                                // mass gives q1, so with masses 3 and 1 the factor is 3/4.
                                for (int l = k + 1; l < sampleI.Size; l++)
                                {
                                    var ril = sampleI[l];
                                    q += _kernel.K((x - ril.Stresses[0].X[0])/bn[0]);
                                }
                                var rij = sampleI[k];
                                var q1 = q + _kernel.K((x - rij.Stresses[0].X[0])/bn[0]);
                                pr[j] *= q/q1;
                            }
                        }

                        var rk = sampleI[j];
                        // The term is the survival weight times the kernel at j times the log of
                        // j's time.
                        var sk = pr[j]*_kernel.K((x - rk.Stresses[0].X[0])/bn[0])*Math.Log(sampleI[j].Value);
                        double di = 0;
                        // The denominator is the kernel mass from j onward, j included.
                        for (int l = j; l < sampleI.Size; l++)
                        {

                            rk = sampleI[l];
                            di += _kernel.K((x - rk.Stresses[0].X[0])/bn[0]);
                        }

                        // Zero kernel mass skips the term instead of dividing by zero.
                        if (di != 0)
                            psi[i] += sk/di;
                    }
                }
            }

            double an = 0;
            for (int i = 0; i < _sample.Size; i++)
            {
                an += Math.Pow(psi[i] - Math.Log(_sample[i].Value), 2);
            }
            // Mean squared error between psi and log of each observed value; values must be
            // positive.
            return an / _sample.Size;
        }
    }
}
