using System;
using System.Linq;
using Brarevan.Core.ContinuousVariates;

namespace Brarevan.Core.HomogeneityTests
{
    /// <summary>
    /// Непараметрический двухвыборочный непараметрический тест двух генеральных совокупностей
    /// </summary>
    public class HTNelson : HomogeneityTest
    {
        /// <summary>
        /// Конструктор непараметрического двухвыборочного непараметрического теста двух генеральных совокупностей
        /// </summary>
        /// <param name="sample1">Выборка 1</param>
        /// <param name="sample2">Выборка 2</param>
        public HTNelson(Sample<Observation> sample1, Sample<Observation> sample2)
            : base(sample1, sample2)
        {
        }

        /// <summary>
        /// Статистика критерия Нельсона
        /// </summary>
        /// <returns>Статистика</returns>
        public override double Statistic()
        {
           
            if (Sample1.Size == Sample2.Size)
            {
                int n = Sample2.Size;
                int concordant = 0;
                int discordant = 0;
                double z1;
                double z2;
                // Reading element 0 throws on an empty sample, so at least one observation is
                // expected.
                double z10 = Sample1[0].Value;
                double z20 = Sample2[0].Value;                

                for (int k = 1; k < n; k++)
                {
                    z1 = Sample1[k].Value;
                    z2 = Sample2[k].Value;
                    
                    // A step counts as concordant when both samples move in the same direction
                    // from the previous index; a step where either value is unchanged goes into
                    // neither count.
                    if(((z1 > z10)&&(z2 > z20)) || ((z1 < z10)&&(z2 < z20)))
                        concordant++;
                    if(((z1 >  z10)&&(z2 < z20)) || ((z1 < z10)&&(z2 > z20)))
                        discordant++;
                    z10 = z1;
                    z20 = z2;
                    }
                // The larger of the concordant and discordant step counts is returned.
                return  Math.Max(discordant, concordant);
            }
            else
            {
                throw new Exception("Sample sizes are expected to be equal.");
            }            
        }
        /// <summary>
        /// Вычисление статистики критерия Нельсона
        /// </summary>
        /// <param name="alf">Уровень значимости</param>
        /// <returns>1 - если с уровнем значимости alf гипотеза об исходной однородности принималась, в обраном случае - 0</returns>
        public int Statistic(double alf)
        {
            if (Sample1.Size == Sample2.Size)
            {
                int n = Sample2.Size;
                int moved = 0;
                int concordant = 0;
                int discordant = 0;
                double z1;
                double z2;
                double z10 = Sample1[0].Value;
                double z20 = Sample2[0].Value;

                for (int k = 1; k < n; k++)
                {
                    z1 = Sample1[k].Value;
                    z2 = Sample2[k].Value;

                    if (((z1 > z10) && (z2 > z20)) || ((z1 < z10) && (z2 < z20)))
                    {
                        // Every step that moves both samples, concordant or not, counts in moved,
                        // which Critical takes as the number of informative steps.
                        moved++;
                        concordant++;
                    }
                    if (((z1 > z10) && (z2 < z20)) || ((z1 < z10) && (z2 > z20)))
                    {
                        moved++;
                        discordant++;
                    }
                    z10 = z1;
                    z20 = z2;
                }
                // Rejects (returns 0) only when the larger count exceeds the threshold strictly.
                if (Math.Max(discordant, concordant) > Critical(alf, moved))
                    return 0;

                return 1;
            }
            else
            {
                throw new Exception("Sample sizes are expected to be equal.");
            }  
        }
        /// <summary>
        /// Критическое значение статистики
        /// </summary>
        /// <param name="alf">Уровень значимости</param>
        /// <param name="n">Объем выборки</param>
        /// <returns>критическое значение</returns>
        public double Critical(double alf, int n)
        {
            //Загрузим таблицу квантилей стандартного нормального распределения
            Brarevan.Core.ContinuousVariates.RVNormal rv = new RVNormal();
            // One-sided normal quantile at level 1 - alf, so alf is a significance level here,
            // unlike the Shahani test.
            double b = rv.FInv(1 - alf);
            //критическое значение
            if (n > 90)
            {
                // Mean n/2 plus b times sqrt((11n - 2)/36); with n = 100 and b = 1.645 this is 50
                // + 1.645 * 5.51, about 59.07.
                return n / 2d + b * Math.Sqrt((11d * n - 2) / 36);
            }
            else
            {
                // For n of 90 or less the threshold is truncated to an integer; with n = 20 it is
                // (int)(10 + 1.645 * 2.47), which is 14.
                return (int)(n / 2d + b * Math.Sqrt((11d * n - 2) / 36));
            }
        }

        /// <summary>
        /// Нормальный закон со средним m/2 и дисперсией (11m - 2)/36, где m - число шагов, на
        /// которых меняются обе выборки; из него берет квантиль Critical.
        /// </summary>
        public override RVariateBase Distribution()
        {
            int m = 0;
            for (int k = 1; k < Sample1.Size; k++)
            {
                if ((Sample1[k].Value - Sample1[k - 1].Value) * (Sample2[k].Value - Sample2[k - 1].Value) != 0)
                    m++;
            }
            return new RVNormal(m / 2d, Math.Sqrt((11d * m - 2) / 36));
        }
    }
}
