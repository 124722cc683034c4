/*
 * Compares two equal-size samples whose elements are paired by index. Statistic(k) orders the
 * pairs by their first-sample value and cuts the second-sample values, in that order, into k equal
 * groups. It then counts the values that lie below the largest group minimum or above the smallest
 * group maximum. The parameterless and alf-only overloads pick k as the first of 2, 3, 4, 5, 6, 8,
 * 10 that divides the size, and the alf overloads turn the count into 0 or 1 by comparing it with
 * Critical's fixed table.
 */
using System;
using System.Linq;
using Brarevan.SpecialFunctionsWrapper;
using Brarevan.RandomGeneratorWrapper;

namespace Brarevan.Core.HomogeneityTests
{
   public class HTKen: HomogeneityTest
   {
      public HTKen(Sample<Observation> sample1, Sample<Observation> sample2) :
         base(sample1, sample2)
      {}

      /// <summary>
      /// Вычисляет статистику критерия Hk
      /// с применением первого числа из массива {2, 3, 4, 5, 6, 8, 10},
      /// на которое количество элементов выборок делится без остатка.
      /// Предполагается, что количество элементов выборок совпадает.
      /// </summary>
      public override double Statistic()
      {
         // Unequal sizes throw here, because the index pairing needs one second-sample value for
         // every first-sample value.
         if (Sample1.Size == Sample2.Size)
         {
            int n = Sample2.Size;
            int[] seq = { 2, 3, 4, 5, 6, 8, 10 };
            int k = seq[0];
            // Stops at the first entry of seq that divides n. If none does, k is left at 10, the
            // warning below is printed and Statistic(k) throws.
            for (int i = 1; ((n % k) != 0) && (i < seq.Length); k = seq[i], i++);
            if (n % k != 0)
            {
               Console.WriteLine("Sorry! Impossible to match the number of groups");
            }
            return Statistic(k);
         }
         else
         {
            throw new Exception("Sample sizes are expected to be equal.");
         }
      }

      /// <summary>
      /// Вычисляет статистику критерия Hk
      /// при заданнм количестве групп k.
      /// Предполагается, что количество элементов выборок совпадает.
      /// </summary>
      public double Statistic(int k)
      {
         if (Sample1.Size == Sample2.Size)
         {
            int n = Sample2.Size;
            // k must divide n exactly so that every group gets m = n / k values; k of zero fails
            // on the remainder itself.
            if (n % k != 0)
            {
               throw new Exception("Неправильное количество групп!");
            }
            int below = 0;
            int above = 0;
            int m = n / k;
            double swap;

            double[] maximums = new double[k];
            double[] minimums = new double[k];
            double[] group = new double[m];
            double[][] data = new double[][] { new double[n], new double[n] };
            for (int i = 0; i < n; i++)
            {
               data[0][i] = Sample1[i].Value;
               data[1][i] = Sample2[i].Value;
            }


            // этот кусок сортирует таблицу по первому столбцу 
            for (int stage = 1; stage < n; ++stage)
            {
               for (int i = 0; i < n - stage; ++i)
               {
                  if (data[0 /* Выборка 1 */][i] > data[0][i + 1])
                  {
                     swap = data[0 /* Выборка 1 */][i];
                     data[0 /* Выборка 1 */][i] = data[0][i + 1];
                     data[0][i + 1] = swap;
                     swap = data[1 /* Выборка 2 */][i];
                     data[1 /* Выборка 2 */][i] = data[1 /* Элемент выборки 2 */][i + 1];
                     data[1 /* Выборка 2 */][i + 1] = swap;
                  }
               }
            }

            // Group g holds sorted positions g*m through g*m+m-1 of the second sample.
            for (int g = 0; g < k; ++g)
            {
               for (int i = 0; i < m; ++i)
               {
                  group[i] = data[1][g * m + i];
               }
               minimums[g] = group.Min();
               maximums[g] = group.Max();
            }

            // Example: n=6, k=2 and second-sample values [5,1,4,2,6,3] in sorted order give minima
            // 1 and 2 and maxima 5 and 6, so maxmin=2 and minmax=5; only 1 falls below and only 6
            // above, and the result is 2.
            var maxmin = minimums.Max();
            var minmax = maximums.Min();

            // When maxmin exceeds minmax, one value can be counted both below and above.
            for (int i = 0; i < n; ++i)
            {
               double value = data[1][i];
               if (value < maxmin)
               {
                  below++;
               }
               if (value > minmax)
               {
                  above++;
               }

            }

            return below + above;
         }
            throw new Exception("Sample sizes are expected to be equal.");
        }

      /// <summary>
      /// A double argument selects this overload, while an int argument selects Statistic(int k),
      /// which returns the raw count.
      /// </summary>
      public int Statistic(double alf)
      {
         int n = Sample2.Size;
         int[] seq = { 2, 3, 4, 5, 6, 8, 10 };
         int k = seq[0];
         for (int i = 1; ((n % k) != 0) && (i < seq.Length); k = seq[i], i++) ;
         if (n % k != 0)
         {
            Console.WriteLine("Sorry! Impossible to match the number of groups");
         }
         // Returns 1 when the count does not exceed the tabulated critical value, and 0 otherwise.
         if (Statistic(k) <= Critical(alf, k))
            return 1;
         else
            return 0;
      }

      public int Statistic(int k, double alf)
      {
         if (Statistic(k) <= Critical(alf, k))
            return 1;
         else
            return 0;
      }

      public double Critical(double alf, int k)
      {
         int[] vector = { 2, 3, 4, 5, 6, 8, 10 };
         int[][] CT = new int[][] { new int[] { 8, 17, 27, 37, 47, 70, 93 }, new int[] { 12, 22, 33, 45, 57, 83, 110 } };
         int i = 0, j = 0;

         // When k is found, j becomes 1 and i is still incremented once more, so the decrement
         // below recovers the matching index. An unknown k ends with i=7, which becomes 6, and the
         // check then throws.
         for (; (j == 0) && (i < vector.Length); ++i) if (vector[i] == k) ++j;

         --i;
         if (vector[i] != k)
            throw new Exception("The number of groups must be chosen from the list!");

         // Only alf within 0.001 of 0.99 keeps row 1. Any other alf uses row 0, so k=4 gives 33 at
         // 0.99 and 27 otherwise.
         if (Math.Abs(alf - 0.99) > 0.001)
            j = 0;


         return CT[j][i];
      }

      /// <summary>
      /// No distribution is provided, so decisions rely on Critical's table.
      /// </summary>
      public override RVariateBase Distribution()
      {
         throw new NotSupportedException();
      }
   }
}
