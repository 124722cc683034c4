/*
 * Shared numeric limits and fixed strings: the big and small values cap results and bound
 * parameter domains, the four names label the parameter tests, and the extensions tag the files of
 * samples, distributions, models, plans, reports and plots.
 */
using Brarevan.LinearAlgebra;

namespace Brarevan.Core
{
    public abstract class Constants
    {
        /// <summary>
        /// Cap used in place of infinite results by MathFunctions.Exp and Log and by ConfidenceInterval.
        /// </summary>
        internal const double BigValue = 1e+10;
        /// <summary>
        /// Lower and upper ends for parameter domains; RVGamma's form domain is open at this small
        /// value and runs up to BigParameterValue.
        /// </summary>
        internal const double SmallParameterValue = 0.00001;
        internal const double BigParameterValue = 100000;

        public const string NameMaximumLikelihood = "Максимального правдоподобия";
        public const string NameLikelihoodRatio = "Отношения правдоподобия";
        public const string NameWaldEveryParameter = "Вальда о каждом параметре";
        public const string NameWald = "Вальда о всех параметрах";

        public const string SampleExtension = ".lts";
        public const string SampleWithCovariateExtension = ".ltc";
        public const string DistributionExtension = ".ltd";
        public const string ModelExtension = ".ltm";
        public const string PlanExtension = ".ltp";
        public const string ResultExtension = ".rtf";
        public const string GraphicExtension = ".png";
    }
}
