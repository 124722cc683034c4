using System;

namespace Brarevan.Core
{
    /// <summary>
    /// План - рандомизированной и группированный
    /// </summary>
    public enum PlanType
    {
        /// <summary>
        /// Рандомизированный (нормально распределённый)
        /// </summary>
        Random,
        /// <summary>
        /// Группированный (используется для проведения испытаний параллельно)
        /// </summary>
        Group,
    }
}
