using System;
using System.Collections.Generic;
using System.Linq;
using Brarevan.LinearAlgebra;
using Brarevan.Core.NonparametricMethods;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.Attributes;

namespace Brarevan.Core.TestStatistics
{
    /// <summary>
    /// Статистика хи квадрат
    /// </summary>
    [StatsObject("NameChiSquareStatistic")]
    public sealed class TSChiSquare : TestStatistic
    {
        /// <summary>
        /// Число групп выборки
        /// </summary>
        private int K;
        /// <summary>
        /// Метод группировки
        /// </summary>
        private GroupingMethodType grouping;
        /// <summary>
        /// Конструктор статистики хи квадрат
        /// </summary>
        /// <param name="sample">Выборка наблюдений</param>
        /// <param name="rvariate">Предполагаемый закон распределения</param>
        /// <param name="K">Число групп выборки</param>
        /// <param name="grouping">Метод группировки</param>
        public TSChiSquare(Sample<Observation> sample, RVContinuous rvariate, Int32 K, GroupingMethodType grouping) : base(sample, rvariate)
        {
            this.K = K;
            this.grouping = grouping;
        }

        /// <summary>
        /// Конструктор, которым статистику создает StatsFactory: число групп по правилу Стёрджеса
        /// (1 + 3.322 lg n), группирование равновероятное
        /// </summary>
        /// <param name="sample">Выборка наблюдений</param>
        /// <param name="rvariate">Предполагаемый закон распределения</param>
        public TSChiSquare(Sample<Observation> sample, RVContinuous rvariate)
            : this(sample, rvariate, (int)(1 + 3.322 * Math.Log10(sample.Size)), GroupingMethodType.EquiProbable)
        {
        }

        /// <summary>
        /// Вычисление статистики хи квадрат
        /// </summary>
        /// <param name="x">Численные значения параметровt предполагаемого закона распределения</param>
        /// <returns>Значение хи квадрад статистики</returns>
        public override double Function(Vector x)
        {
            // Both constructors take an RVContinuous, so this test only catches a null value.
            RVContinuous rvariate = Rvariate as RVContinuous;
            if (rvariate == null)
            {
                throw new NotImplementedException("Вычисление статистики хи квадрат сделано только для непрерывных законов распределения");
            }

            rvariate.ApplyParameters(x);
            
            // Sorting changes the shared sample in place; the D and DG loops rely on this order,
            // walking observations by a running index.
            Sample.Sort();
            // The K + 1 boundaries define K intervals of the form (z[i], z[i+1]].
            Vector z = new Vector(K + 1);


            switch (grouping)
            {
                case GroupingMethodType.EquiProbable:
                    {
                        SampleOperations.GroupingEquiprobable(Sample, K, rvariate, z);
                        break;
                    }
                case GroupingMethodType.EquiProbableSample:
                    {
                        SampleOperations.GroupingEquiprobableSample(Sample, K, rvariate, z);
                        break;
                    }
                case GroupingMethodType.EquiFrequent:
                    {
                        SampleOperations.GroupingEquifrequent(Sample, K, z);
                        break;
                    }
                default:
                    SampleOperations.GroupingEquiprobable(Sample, K, rvariate, z);
                    break;
            }
            // Beyond the largest observation nothing is at risk and the compensator of the
            // Nelson-Aalen estimate stops, so the boundaries are cut there.
            for (int i = 0; i <= K; i++) z[i] = Math.Min(z[i], Sample[Sample.Size - 1].Value);

            Vector v = new Vector(K);
            for (int i = 0; i < K; i++)
            {
                for (int j = 0; j < Sample.Size; j++)
                {
                    // The upper boundary is cut at the largest value, so every value above z[0]
                    // is counted once and the running index below follows the sorted sample.
                    if (Sample[j].Value > z[i] && Sample[j].Value <= z[i + 1])
                    {
                        v[i] += 1;
                    }
                }
            }


            NelsonAalen na = new NelsonAalen(Sample);

            double[] Zi = new double[K];

            // Z_i scales the gap between the increments of the Nelson-Aalen estimate and of the model
            // cumulative hazard H over the interval (z[i], z[i+1]] by sqrt(n).
            double n = Sample.Size;
            for (int i = 0; i < K; i++)
            {
                Zi[i] = Math.Sqrt(n) * ((na.NonParametricEstimation(z[i + 1]) - rvariate.H(z[i + 1])) - (na.NonParametricEstimation(z[i]) - rvariate.H(z[i])));
            }

            double[] D = new double[K];
            int ind = 0;
            for (int i = 0; i < K; i++)
            {
                for (int r = 0; r < v[i]; r++)
                {
                    if (Sample[ind].Type == ObservationType.Complete)
                    {
                        // n - ind observations are at risk at the sorted observation ind, so D_i
                        // is n times the variance estimate of the Nelson-Aalen increment.
                        D[i] += n / Math.Pow(n - ind, 2);
                    }
                    ind++;
                }
            }

            // Цикл по классу K
            List<Vector> DG = new List<Vector>();
            int numberEstParam = 0;
            for (int i = 0; i < x.Size; i++)
            {
                if(rvariate.Parameters[(ParameterType)i].IsEstimated)
                {
                    numberEstParam++;
                }
            }
            // With no estimated parameter the quadratic form below is empty, and T is the sum of
            // Z_i^2/D_i alone.
            if (numberEstParam == 0)
                return Zi.Select((zi, i) => D[i] > 0 ? zi * zi / D[i] : 0).Sum();

            ind = 0;
            for (int i = 0; i < K; i++)
            {

                // One gradient vector per interval, holding only the estimated parameters in enum
                // order.
                DG.Add(new Vector(new double[numberEstParam]));
                // Внутри цикла по Класту
                for (int r = 0; r < v[i]; r++)
                {
                    if (Sample[ind].Type == ObservationType.Complete)
                    {
                        int estimated = 0;
                        for (int j = 0; j < x.Size; j++)
                        {
                            double t = Sample[ind].Value;

                            if (rvariate.Parameters[(ParameterType)j].IsEstimated)
                            {
                                // The bracket is the score term f'/f plus F'/(1-F) for parameter
                                // j, weighted by 1/(n - ind), the inverse of the risk set size.
                                DG[i][estimated] += (1 / rvariate.f(t) * rvariate.df((ParameterType)j, t) + 1 / (1 - rvariate.F(t)) * rvariate.dF((ParameterType)j, t)) * 1 / (n - ind);
                                estimated++;
                            }
                        }
                    }
                    ind++;
                }            
            }

            ind = 0;
            Matrix BigDW = new Matrix(numberEstParam, numberEstParam);
            Matrix B = new Matrix(numberEstParam, numberEstParam);
            for (int i = 0; i < K; i++)
            {

                for (int r = 0; r < v[i]; r++)
                {
                    if (Sample[ind].Type == ObservationType.Complete)
                    {
                        int row = 0;
                        for (int j = 0; j < x.Size; j++)
                        {
                            if (!rvariate.Parameters[(ParameterType)j].IsEstimated)
                            {
                                continue;
                            }

                            double t = Sample[ind].Value;

                            double score = (1 / rvariate.f(t) * rvariate.df((ParameterType)j, t) + 1 / (1 - rvariate.F(t)) * rvariate.dF((ParameterType)j, t));
                            int column = 0;
                            for (int l = 0; l < x.Size; l++)
                            {
                                if (rvariate.Parameters[(ParameterType)l].IsEstimated)
                                {
                                    B[row, column] += (1 / rvariate.f(t) * rvariate.df((ParameterType)l, t) + 1 / (1 - rvariate.F(t)) * rvariate.dF((ParameterType)l, t)) * score / n;
                                    column++;
                                }
                            }
                            row ++;
                        }
                    }
                    ind++;
                }
            }


            for (int i = 0; i < K; i++)
            {
                // & is taken as the outer product, so this adds G_i G_i^T / D_i; an interval
                // without complete observations (D_i = 0) carries no information and is skipped.
                if (D[i] > 0) BigDW += DG[i] & (DG[i] * (1 / D[i]));
            }
            
            // The information B less the sum above: the covariance of the score part is positive.
            BigDW = B - BigDW;
            
            // Inverted in place; a singular matrix gives no usable result.
            BigDW.Inverse(BigDW);

            double sum = 0;
            Vector weightedGradient = new Vector(numberEstParam);
            Vector product = new Vector(numberEstParam);


            for (int i = 0; i < K; i++)
            {
                if (D[i] == 0) continue;
                sum += (Math.Pow(Zi[i], 2) / D[i]);
                weightedGradient += Zi[i] / D[i] * DG[i];
            }

            Matrix rowMatrix = new Matrix(numberEstParam, numberEstParam);
            rowMatrix.Initial(0);

            for (int i = 0; i < numberEstParam; i++)
            {
                // Only row 0 of rowMatrix is set, so the product below yields the row vector
                // weightedGradient^T times the inverse.
                rowMatrix[0, i] = weightedGradient[i];
            }

            rowMatrix *= BigDW;
            
            for (int i = 0; i < numberEstParam; i++)
            {
                product[i] = rowMatrix[0, i];
            }

            // T is the sum of Z_i^2/D_i plus the quadratic form g^T W^{-1} g, g = weightedGradient.
            return sum + product * weightedGradient;
        }
    }
}
