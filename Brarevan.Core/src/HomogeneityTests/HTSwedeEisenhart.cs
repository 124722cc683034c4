using System;
using Brarevan.Core.ContinuousVariates;

namespace Brarevan.Core.HomogeneityTests
{
    /// <summary>
    /// Тест Свида и Эйзенхарта
    /// </summary>
    public class HTSwedeEisenhart : HomogeneityTest
    {
        /// <summary>
        /// Конструктор теста Свида и Эйзенхарта
        /// </summary>
        /// <param name="sample1"></param>
        /// <param name="sample2"></param>
        public HTSwedeEisenhart(Sample<Observation> sample1, Sample<Observation> sample2)
            : base(sample1, sample2)
        {
        }
        /// <summary>
        /// Вычисление статистики критерия Свида и Эйзенхарта
        /// </summary>
        /// <returns>статистика</returns>
        public override double Statistic()
        {            
            if (Sample1.Size == Sample2.Size)
            {
                int n = Sample2.Size;
                
                int r = 1;
                double swap;

                double[][] data = new double[2][] { new double[n], new double[n] };

                //запишем знаечния наших выборок в новый массив
                for (int i = 0; i < n; i++)
                {
                    data[0][i] = Sample1[i].Value;
                    data[1][i] = Sample2[i].Value;
                }

                /// исключим один элемент, если n - нечетное
                if (n % 2 == 1)
                {
                    // For odd n the pair just above the middle is removed by shifting later pairs
                    // one place down; the last slot keeps a stale copy and is excluded by the
                    // decrement of n below.
                    for (int i = n / 2 + 1; i < n - 1; i++)
                    {
                        data[0][i] = data[0][i + 1];
                        data[1][i] = data[1][i + 1];
                    }
                    n--;
                }

                int i1, i2;
                /// отсортируем массив
                for (i1 = 1; i1 < n; i1++)
                {
                    for (i2 = 0; i2 < n - i1; i2++)
                    {
                        if (data[0][i2] > data[0][i2 + 1])
                        {                            
                            swap = data[0][i2];
                            data[0][i2] = data[0][i2 + 1];
                            data[0][i2 + 1] = swap;

                            // Sample 2 values are swapped together with sample 1, so the sequence
                            // ends up ordered by sample 1 while pairs stay intact.
                            swap = data[1][i2];
                            data[1][i2] = data[1][i2 + 1];
                            data[1][i2 + 1] = swap;
                        }
                    }
                }
                Sample<Observation> sample = new Sample<Observation>();
                for (int j = 0; j < n; j++)
                {
                    sample.AddObservation(new Observation(data[1][j]));
                }
                // The median is taken over only the first n (now even) sample 2 values.
                double median = sample.Median;
                /// вычислим условие по таблице условий
                int previousAbove = (data[1][0] < median) ? 0 : 1;
                int above;
                // Only the first n values take part; the stale last element of the odd-n shift
                // is left out.
                for (int j = 0; j < n; j++)
                {
                    above = (data[1][j] < median) ? 0 : 1;
                    if (previousAbove != above)
                    {
                        r++;
                        previousAbove = above;
                    }
                }
                // r starts at 1 and grows with each switch across the median, so it is the number
                // of runs above and below it.
                return r;
            }
            else
            {
                throw new Exception("Sample sizes are expected to be equal.");
            }  
        }
        /// <summary>
        /// Вычисление статистики критерия Свида и Эйзенхарта
        /// </summary>
        /// <param name="alf">Уровень значимости</param>
        /// <returns>1 - если с уровнем значимости alf гипотеза об исходной однородности принималась, в обраном случае - 0</returns>
        public int Statistic(double alf)
        {
            int r = (int)Statistic();
            int critical = Critical(alf);

            // Few runs (r at or below the threshold) give 0, meaning homogeneity is rejected.
            if (r <= critical)
                return 0;

            return 1;
        }
        /// <summary>
        /// Критическое значение статистики
        /// </summary>
        /// <param name="alf">уровень значимости</param>
        /// <returns>критическое значение</returns>
        public int Critical(double alf)
        {
            double r;
            int n = Sample2.Size;
            // Only an alf close to 0.99 selects the 1.16 coefficient; any other value uses 0.82.
            if (Math.Abs(alf - 0.99) < 0.001)
            {
                // With n = 17 this is 9 - 1.16 * 4 = 4.36, which truncates to 4. The original
                // Sample2 size is used even when the statistic dropped one pair.
                r = (n + 1) / 2d - 1.16 * Math.Sqrt(n - 1);
            }
            else 
            {
                r = (n + 1) / 2d - 0.82 * Math.Sqrt(n - 1);
            }

            return (int)r;
        }

        /// <summary>
        /// Нормальный закон числа серий со средним (n + 1)/2 и стандартным отклонением
        /// sqrt(n - 1)/2, из которого получены коэффициенты Critical.
        /// </summary>
        public override RVariateBase Distribution()
        {
            int n = Sample2.Size;
            return new RVNormal((n + 1) / 2d, Math.Sqrt(n - 1) / 2);
        }
    }
}
