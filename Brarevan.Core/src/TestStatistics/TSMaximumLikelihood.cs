using System;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.TestStatistics
{
    /// <summary>
    /// Логарифмическая функция правдоподобия закона распределения по цензурированной выборке
    /// </summary>
    public sealed class TSMaximumLikelihood : TestStatistic
    {
        public TSMaximumLikelihood(Sample<Observation> sample, RVariate rvariate) : base(sample, rvariate) { }

        /// <summary>
        /// Присваивает закону параметры <paramref name="x"/> и возвращает сумму ln f по полным
        /// наблюдениям, ln(1 - F) по цензурированным справа и ln F по цензурированным слева.
        /// </summary>
        public override double Function(Vector x)
        {
            Rvariate.ApplyParameters(x);

            double lnL = 0;
            foreach (var obs in Sample)
            {
                switch (obs.Type)
                {
                    case ObservationType.Complete:
                        lnL += Math.Log(Rvariate.f(obs.Value));
                        break;
                    case ObservationType.RightCensored:
                        lnL += Math.Log(1 - Rvariate.F(obs.Value));
                        break;
                    case ObservationType.LeftCensored:
                        lnL += Math.Log(Rvariate.F(obs.Value));
                        break;
                }
            }
            return lnL;
        }
    }
}
