/*
 * Base for nonparametric estimators over a sample of failures and right-censored observations. The
 * constructor sorts the sample in place. NumberOfFailuresAndCensored then tallies, for each
 * FailureTime entry, the complete observations at that time and the right-censored ones tied with
 * it or lying before the next failure time. FailureTime must be set before that call, since both
 * arrays are sized from it.
 */
using System;
namespace Brarevan.Core
{
    /// <summary>
    ///Предоставляет функциональные возможности для непараметрических методов.
    /// </summary>
    public abstract class NonParametricMethod<T> where T : Observation, new()
    {


        #region наблюдения

        /// <summary>
        /// Выборка наблюдений.
        /// </summary>
        protected Sample<T> Sample;

        private int[] _numberOfFailures;
        private double[] _failureTime;
        protected int[] NumberOfCensored;

        /// <summary>
        /// Число отказов в каждый момент отказа.
        /// </summary>
        public int[] NumberOfFailures
        {
            get { return _numberOfFailures; }
            protected set { _numberOfFailures = value; }
        }

        public double[] FailureTime
        {
            get { return _failureTime; }
            protected set { _failureTime = value; }
        }

        #endregion

        #region конструктор

        /// <summary>
        /// Создает объект на основе выборки.
        /// </summary>
        /// <param name="sample">Выборка.</param>
        protected NonParametricMethod(Sample<T> sample)
        {
            if (sample == null) throw new ArgumentNullException("sample");
            Sample = sample; 
            // Sorts the caller's sample object itself; the tallying walks observations in this
            // order against FailureTime from its first entry.
            Sample.Sort();
        }

        protected virtual void DifferentFailure() { }

        protected void NumberOfFailuresAndCensored() // расчет числа не цензурированных и цензурированных наблюдений 
        {
            NumberOfFailures = new int[FailureTime.Length];
             NumberOfCensored=new int[FailureTime.Length];
            // Right-censored observations ahead of the first failure time are skipped and enter no
            // count.
            int i = 0;
            while ((i < Sample.Size) && (Sample[i].Type == ObservationType.RightCensored)) i++;
            for (int j = 0; j < FailureTime.Length; j++)
            {
                
                // Example: sorted 1c, 2, 2c, 3c, 4 with FailureTime [2, 4] give failures [1, 1]
                // and censored [2, 0]: 1c is skipped, 2c ties with 2, 3c trails it. Tied
                // observations of other types are passed over uncounted.
                while ((i < Sample.Size) && (Sample[i].Value == FailureTime[j]))
                {
                    if (Sample[i].Type == ObservationType.Complete) NumberOfFailures[j]++;
                    else
                        if (Sample[i].Type == ObservationType.RightCensored) NumberOfCensored[j]++;
                    i++;
                }
                while ((i < Sample.Size) && (Sample[i].Type == ObservationType.RightCensored))
                {
                    NumberOfCensored[j]++;
                    i++;
                }
            }
        }
        #endregion
        #region непараметрические оценки

        public abstract double NonParametricEstimation(double t);


        #endregion
    }
}
