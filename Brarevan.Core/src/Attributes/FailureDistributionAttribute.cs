/*
 * Class-level attribute that passes a formula path unchanged to FormulaAttribute and adds no
 * members of its own.
 */
using System;
using Brarevan.Core.Attributes;

namespace Brarevan.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class FailureDistributionAttribute : FormulaAttribute
    {
        public FailureDistributionAttribute(String formulaPath)
            : base(formulaPath)
        {
        }
    }
}
