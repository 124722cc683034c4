using Brarevan.Core.NonparametricMethods;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.TestStatistics
{
    /// <summary>
    /// Статистика Смирнова.
    /// </summary>
    public class TSSmirnov : TestStatistic
    {
        /// <summary>
        /// Создает статистику Смирнова.
        /// </summary>
        /// <param name="sample">Цензурированная выборка [Lawless J.F., стр. 466]</param>
        public TSSmirnov(Sample<Observation> sample, RVariate rvariate)
            : base(sample, rvariate)
        { }

        public override double Function(Vector x)
        {
            Rvariate.ApplyParameters(x);
            var km = new KaplanMeier(Sample);
            // fnx holds the empirical CDF at each failure time, with 0 padded before the first; fx
            // holds the model CDF, padded with 0 and 1 at the ends.
            var fnx = new double[km.FailureTime.Length + 1];
            var fx = new double[km.FailureTime.Length + 2];
            fnx[0] = 0;
            for (int i = 1; i < km.FailureTime.Length + 1; i++) fnx[i]=1-km.NonParametricEstimation(km.FailureTime[i-1]); 
            fx[0] = 0;
            for (int i = 1; i < km.FailureTime.Length + 1; i++) fx[i] = Rvariate.F(km.FailureTime[i - 1]);
            fx[km.FailureTime.Length + 1] = 1;
            double m1 = 0;
            double m2 = 0;
            double q;
            // m1 and m2 are the largest upward and downward gaps; both start at 0, so negative
            // gaps never count.
            for (int i = 1; i < km.FailureTime.Length + 1; i++)
            { 
                q = fnx[i]-fx[i];
                if (q > m1) m1 = q; 
                q = fx[i]-fnx[i-1];
                if (q > m2) m2 = q;
            }
            double n = 0;
            for (int i = 0; i < km.NumberOfFailures.Length; i++) n += km.NumberOfFailures[i];
            // Returns (6nD + 1)^2 / (9n) with n the total failures; for n = 10, D = 0.2: 169/90 ≈
            // 1.878.
            if (m1 > m2) return (6 * n * m1 + 1) * (6 * n * m1 + 1) / (9 * n); else return (6 * n * m2 + 1) * (6 * n * m2 + 1) / (9 * n);
        }
    }
}
