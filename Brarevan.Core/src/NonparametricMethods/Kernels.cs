using System;
using Brarevan.Core.Attributes;

namespace Brarevan.Core.NonparametricMethods
{
    /// <summary>
    /// Возвращает реализацию гауссовского ядра.
    /// </summary>
    [StatsObject("GaussKernel")]
    public sealed class GaussKernel : IKernelFunction
    {
        public double K(double x)
        {
            // Standard normal density, nonzero for every x; at x = 0 it gives 1/sqrt(2π) ≈ 0.3989.
            return Math.Exp(-x*x/2)/Math.Sqrt(2*Math.PI);
        }
    }

    /// <summary>
    /// Возвращает реализацию ядра Епанечникова.
    /// </summary>
    [StatsObject("EpanechnikovKernel")]
    public sealed class EpanechnikovKernel : IKernelFunction
    {
        public double K(double x)
        {
            // Zero outside [-1, 1] and integrates to 1 there; peak 0.75 at x = 0.
            return Math.Abs(x) <= 1 ? 0.75 * (1 - x * x): 0;
        }
    }

    /// <summary>
    /// Возвращает реализацию квартичного (биквадратного) ядра.
    /// </summary>
    [StatsObject("QuarticKernel")]
    public sealed class QuarticKernel : IKernelFunction
    {
        public double K(double x)
        {
            // Integrates to 1 on [-1, 1]; at x = 0 it gives 15/16 = 0.9375, at x = ±1 it gives 0.
            return Math.Abs(x) <= 1? 15 * Math.Pow(1 - x * x, 2)/16: 0;
        }
    }

    /// <summary>
    /// Возвращает реализацию прямоугольного ядра.
    /// </summary>
    [StatsObject("RectangularKernel")]
    public sealed class RectangularKernel : IKernelFunction
    {
        public double K(double x)
        {
            // Height 0.5 over a width of 2 so the area is 1.
            return Math.Abs(x) <= 1 ? 0.5 : 0;
        }
    }
}
