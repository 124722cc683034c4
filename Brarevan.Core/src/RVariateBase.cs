using System;
using Brarevan.Optimization;

namespace Brarevan.Core
{
	/// <summary>
	/// Случайная величина: функция распределения, плотность и квантиль на области определения.
	/// </summary>
	public abstract class RVariateBase
	{
		/// <summary>
		/// Название закона распределения.
		/// </summary>
		public string Name { get; protected set; }

		/// <summary>
		/// Область определения; null означает всю числовую ось.
		/// </summary>
		public Domain Domain { get; protected set; }

		/// <summary>
		/// Whether x lies in the domain. Without a domain every number does, apart from NaN and the
		/// infinities.
		/// </summary>
		protected bool InDomain(double x)
		{
			return Domain != null ? Domain.IsCorrect(x) : !double.IsNaN(x) && !double.IsInfinity(x);
		}

		/// <summary>
		/// Whether x lies left of the domain (true) or right of it (false); for x outside.
		/// </summary>
		protected bool BelowDomain(double x)
		{
			return Domain != null ? x <= Domain.Min : x < 0;
		}

		/// <summary>
		/// Функция распределения: 0 левее области определения, 1 правее.
		/// </summary>
		public virtual double F(double x)
		{
			if (InDomain(x))
				return FInDomain(x);
			return BelowDomain(x) ? 0 : 1;
		}

		/// <summary>
		/// Плотность распределения: 0 вне области определения.
		/// </summary>
		public double f(double x)
		{
			return InDomain(x) ? fInDomain(x) : 0;
		}

		/// <summary>
		/// Quantile of level alpha, found by bisection on F: the bracket starts at the domain's
		/// bounds, and an unbounded side is widened by doubling steps. Levels 0 and 1 give the
		/// bounds of the domain.
		/// </summary>
		public virtual double FInv(double alpha)
		{
			double min = Domain != null ? Domain.Min : double.MinValue;
			double max = Domain != null ? Domain.Max : double.MaxValue;
			if (alpha <= 0)
				return min;
			if (alpha >= 1)
				return max;

			const double huge = 1e300;
			double lo = min, hi = max;
			if (lo < -huge)
			{
				lo = hi > huge ? 0 : hi - 1;
				for (double step = 1; F(lo) >= alpha && step < huge; step *= 2)
					lo -= step;
			}
			if (hi > huge)
			{
				hi = Math.Max(lo, 0) + 1;
				for (double step = 1; F(hi) < alpha && step < huge; step *= 2)
					hi += step;
			}
			for (int i = 0; i < 200; i++)
			{
				var mid = 0.5 * (lo + hi);
				if (mid <= lo || mid >= hi)
					break;
				if (F(mid) < alpha)
					lo = mid;
				else
					hi = mid;
			}
			return 0.5 * (lo + hi);
		}

		/// <summary>
		/// Функция распределения в области определения.
		/// </summary>
		protected abstract double FInDomain(double x);

		/// <summary>
		/// Плотность распределения в области определения.
		/// </summary>
		protected abstract double fInDomain(double x);

		public override string ToString()
		{
			return Name;
		}
	}
}
