/*
 * Runs a paired two-sample test on two samples of equal length. Each sample is split into low,
 * middle and high bands by its own 30% and 70% order statistics, and observations with the same
 * index are counted in four cells when both fall in outer bands. Statistic returns the absolute
 * gap between the mixed cells (low/high, high/low) and the matching cells (both high, both low).
 * Critical scales a normal quantile by the square root of the four-cell total, and Statistic(alf)
 * compares the two. Statistic, Critical and Research each sort and count again from the samples
 * and keep no state between calls.
 */
using System;
using Brarevan.Core.ContinuousVariates;

namespace Brarevan.Core.HomogeneityTests
{
    /// <summary>
    /// Двухвыборочный тест двух генеральных совокупностей
    /// </summary>
    public class HTShahani : HomogeneityTest
    {
        /// <summary>
        /// Конструктор двухвыборочного теста двух генеральных совокупностей
        /// </summary>
        /// <param name="sample1">Выборка 1</param>
        /// <param name="sample2">Выборка 2</param>
        public HTShahani(Sample<Observation> sample1, Sample<Observation> sample2)
            : base(sample1, sample2)
        {
        }
        /// <summary>
        /// Статистика критерия Шахани
        /// </summary>
        /// <returns>статистика</returns>
        public override double Statistic()
        {
            // x1 and x2 are sorted copies, so the Sample objects keep their input order; the
            // counting loop relies on that order to pair observations by index.
            double[] x1;    //масс со значениями выборки 1
            double[] x2;    //масс со значениями выборки 2
            double x30, x30_, x70, x70_;
            int i30, i70;

            // Pairing by index needs equal sizes. An empty sample still passes this check and then
            // fails when x1[i30] is read, because the array has no element 0.
            if (Sample1.Size == Sample2.Size)
            {
                int n = Sample2.Size;
                int n1 = 0, n2 = 0, n4 = 0, n3 = 0;

                //запись значений выборки в массив
                x1 = new double[n];
                x2 = new double[n];
                for(int i = 0; i < n; i++)
                    {
                    x1[i] = Sample1[i].Value;
                    x2[i] = Sample2[i].Value;
                    }
                Array.Sort(x1);
                Array.Sort(x2);

                // The truncated indices pick the thresholds. For n = 12, i30 = 3 and i70 = 8, so
                // the thresholds are the 4th and 9th smallest values. For n = 1 both thresholds
                // are the single value, so every count stays zero.
                i30 = (int)(0.3 * n);
                x30 = x1[i30];
                x30_ = x2[i30];
                i70 = (int)(0.7 * n);
                x70 = x1[i70];
                x70_ = x2[i70];                    

                // n2 counts pairs where both are high, n3 pairs where both are low, n1 low in
                // sample 1 and high in sample 2, and n4 the reverse. The comparisons are strict,
                // so values equal to a threshold or in the middle band go into no cell.
                for (int i = 0; i < n; i++)
                {
                    if (Sample1[i].Value > x70)
                    {
                        if (Sample2[i].Value > x70_)
                            n2++;
                        if (Sample2[i].Value < x30_)
                            n4++;
                    }
                    if (Sample1[i].Value < x30)
                    {
                        if (Sample2[i].Value > x70_)
                            n1++;
                        if (Sample2[i].Value < x30_)
                            n3++;
                    }
                }
               // Mixed cells minus matching cells. For example, n1 = 2, n4 = 1, n2 = 0 and n3 = 1
               // give |3 - 1| = 2. The value grows when the outer pairs move together or against
               // each other consistently.
               return Math.Abs(n1 + n4 - n2 - n3);
            }
            else
            {
                throw new Exception("Sample sizes are expected to be equal.");
            }            
        }


        /// <summary>
        /// Вычисление статистики критерия Шахани
        /// </summary>
        /// <param name="alf">Уровень значимости</param>
        /// <returns>1 - если с уровнем значимости alf гипотеза об исходной однородности принималась, в обраном случае - 0</returns>
        public int Statistic(double alf)
        {
            // Statistic() and Critical each sort and count once more. Rejection (0) happens only
            // when the statistic is strictly above the threshold, so when no pair reaches the
            // outer bands, 0 is not above 0 and the result is 1.
            if (Statistic() > Critical(alf))
                return 0;

            return 1;
        }
        /// <summary>
        /// Критическое значение статистики
        /// </summary>
        /// <param name="alf">уровень значимости</param>
        /// <returns>критическое значение</returns>
        public double Critical(double alf)
        {
            double[] x1;    //масс со значениями выборки 1
            double[] x2;    //масс со значениями выборки 2
            double x30, x30_, x70, x70_;
            int i30, i70;

            if (Sample1.Size == Sample2.Size)
            {
                int n = Sample2.Size;
                int n1 = 0, n2 = 0, n4 = 0, n3 = 0;

                //запись значений выборки в массив
                x1 = new double[n];
                x2 = new double[n];
                for (int i = 0; i < n; i++)
                {
                    x1[i] = Sample1[i].Value;
                    x2[i] = Sample2[i].Value;
                }
                Array.Sort(x1);
                Array.Sort(x2);
                i30 = (int)(0.3 * n);
                x30 = x1[i30];
                x30_ = x2[i30];
                i70 = (int)(0.7 * n);
                x70 = x1[i70];
                x70_ = x2[i70];

                for (int i = 0; i < n; i++)
                {
                    if (Sample1[i].Value > x70)
                    {
                        if (Sample2[i].Value > x70_)
                            n2++;
                        if (Sample2[i].Value < x30_)
                            n4++;
                    }
                    if (Sample1[i].Value < x30)
                    {
                        if (Sample2[i].Value > x70_)
                            n1++;
                        if (Sample2[i].Value < x30_)
                            n3++;
                    }
                }
                Brarevan.Core.ContinuousVariates.RVNormal rv = new RVNormal();
                // The standard normal quantile at (1 + alf)/2. For alf = 0.95 this is the 0.975
                // quantile, about 1.96.
                double b = rv.FInv((1 + alf) / 2);
                // The threshold grows with the square root of the number of pairs in the outer
                // cells. With 16 such pairs and alf = 0.95 it is about 1.96 * 4 = 7.84.
                return b * Math.Sqrt(n1 + n4 + n2 + n3);
            }
            else
            {
                throw new Exception("Sample sizes are expected to be equal.");
            }            
        }

        /// <summary>
        /// Исследовательской вариант статистики Шахани
        /// </summary>
        /// <returns>статистика</returns>
        public double Research()
        {
            double[] x1;    //масс со значениями выборки 1
            double[] x2;    //масс со значениями выборки 2
            double x30, x30_, x70, x70_;
            int i30, i70;

            // Research divides the Statistic value by the square root of the four-cell total. When
            // no pair falls in the outer bands, both parts are 0, and the double division yields
            // NaN instead of throwing.
            if(Sample1.Size == Sample2.Size)
            {
                int n = Sample2.Size;
                int n1 = 0, n2 = 0, n4 = 0, n3 = 0;

                //запись значений выборки в массив
                x1 = new double[n];
                x2 = new double[n];
                for(int i = 0; i < n; i++)
                    {
                    x1[i] = Sample1[i].Value;
                    x2[i] = Sample2[i].Value;
                    }
                Array.Sort(x1);
                Array.Sort(x2);
            
                i30 = (int)(0.3 * n);
            x30 = x1[i30];
            x30_ = x2[i30];
            i70 = (int)(0.7 * n);
            x70 = x1[i70];
            x70_ = x2[i70];


                for (int i = 0; i < n; i++)
                {
                    if (Sample1[i].Value > x70)
                    {
                        if (Sample2[i].Value > x70_)
                            n2++;
                        if (Sample2[i].Value < x30_)
                            n4++;
                    }
                    if (Sample1[i].Value < x30)
                    {
                        if (Sample2[i].Value > x70_)
                            n1++;
                        if (Sample2[i].Value < x30_)
                            n3++;
                    }
                }

                // нстгоим статистику
                return (Math.Abs(n1 + n4 - n2 - n3) / Math.Sqrt(n1 + n2 + n3 + n4));
            }
            else
            {
                throw new Exception("Sample sizes are expected to be equal.");
            }            
        }

        /// <summary>
        /// Полунормальный закон с масштабом sqrt(n1 + n2 + n3 + n4), двусторонний квантиль
        /// которого дает Critical.
        /// </summary>
        public override RVariateBase Distribution()
        {
            // Critical(0.5) is the 0.75 normal quantile times that scale.
            return new RVSemiNormal(0, Critical(0.5) / new RVNormal().FInv(0.75));
        }
    }
}
