using System.ComponentModel;
using System.Xml.Serialization;

namespace Brarevan.Core
{
    /// <summary>
    /// Методы построения доверительных интервалов
    /// </summary>
    public enum ConfidenceIntervalMethod
    {
        /// <summary>
        /// По отношению правдоподобия
        /// </summary>
        [Description("LikelihoodRatio")]
        LikelihoodRatio,
        /// <summary>
        /// По статистике Вальда
        /// </summary>
        [Description("Wald")]
        Wald
    }
}
