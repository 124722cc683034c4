/*
 * Two continuous laws, a shifted gamma and a shifted three-form beta, each given by a distribution
 * function and a density evaluated inside its domain. Both constructors let the base class create
 * shift and scale, then add form parameters with their own domains and build the support from the
 * shift and scale parameter objects. Parameters that set an edge of the support are flagged
 * non-regular. The beta law supplies sample-based values for those two, and its distribution
 * function and density both pass the standardized argument through the same warping function g.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Закон распределения "Gamma"
    /// <para>params: shift, scale, form</para>
    /// </summary>
    [StatsObject("NameGamma", "Images/ContinuousVariates/RVGamma.gif")]
    [FailureDistribution("Images/ContinuousVariates/RVGammaForModels.gif")]
    public class RVGamma : RVContinuous
    {
        #region Constructors

        /// <summary>
        /// Сдвинутый гамма-закон
        /// </summary>
        /// <param name="shift">Сдвиг аргумента (задает начало полуоси, вне которой плотность распределения равна нулю)</param>
        /// <param name="scale">Масштабный параметр</param>
        /// <param name="form">Параметр формы, должен быть больше 0.00001</param>
        public RVGamma(double shift, double scale, double form)
            : base(shift, scale)
        {
            Name = Resources.NameGamma;
            // The form domain excludes zero and negative values and stops at
            // Constants.BigParameterValue.
            var domainForm = new ContinuousDomain(new Expression(Constants.SmallParameterValue), BoundType.Open, new Expression(Constants.BigParameterValue), BoundType.ClosedOpen);
            Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, domainForm, form));
            var pShift = Parameters[ParameterType.Shift];
            // Support is open on the left at the shift parameter and has no upper bound; it is
            // built from the parameter object, not from its current value.
            Domain = new ContinuousDomain(new Expression(pShift), BoundType.Open);

            // Shift sets the edge of the support, so it is marked non-regular.
            Parameters[ParameterType.Shift].IsRegular = false;
        }

        /// <summary>
        /// Сдвинутый гамма-закон
        /// <para>Инициализирует параметры значениями по умолчанию: shift = 0, scale = 1, form = 1</para>
        /// </summary>
        public RVGamma()
            : this(0, 1, 1)
        {
        }

        #endregion

        protected override double FInDomain(double x)
        {
            var form = Parameters[ParameterType.Form].Value;
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            return SpecialFunctions.IncGamma((x - shift) / scale, form) / SpecialFunctions.Gamma(form);
        }

        protected override double fInDomain(double x)
        {
            var form = Parameters[ParameterType.Form].Value;
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var z = (x - shift) / scale;
            // Standard gamma density at z, divided by scale for the change of variable; with form
            // 1, shift 0, scale 1 and x 2 it is e^-2 ≈ 0.135, the exponential density.
            return Math.Pow(z, form - 1) * Math.Exp(-z) / SpecialFunctions.Gamma(form) / scale;
        }
    }

    /// <summary>
    /// Закон распределения "Beta-3" 
    /// <para>params: shift, scale, form1, form2, form3</para>
    /// </summary>
    public class RVBeta3 : RVContinuous
    {

        #region Constructor

        /// <summary>
        /// Смещенный Бета-закон
        /// </summary>
        /// <param name="shift">Сдвиг аргумента</param>
        /// <param name="scale">Масштабный параметр</param>
        /// <param name="form1">Параметр формы</param>
        /// <param name="form2">Параметр формы</param>
        /// <param name="form3">Параметр формы</param>
        public RVBeta3(double shift, double scale, double form1, double form2, double form3)
            : base(shift, scale)
        {
            Name = Resources.NameBeta3;
            // Each of the three forms is limited to the range from 1 to
            // Constants.BigParameterValue, closed at 1.
            var domainForm = new ContinuousDomain(new Expression(1), BoundType.Closed, new Expression(Constants.BigParameterValue), BoundType.ClosedOpen);
            Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, domainForm, form1));
            var domainForm2 = new ContinuousDomain(new Expression(1), BoundType.Closed, new Expression(Constants.BigParameterValue), BoundType.ClosedOpen);
            Parameters.Add(ParameterType.Form2, new RVParameter(ParameterType.Form2, domainForm2, form2));
            var domainForm3 = new ContinuousDomain(new Expression(1), BoundType.Closed, new Expression(Constants.BigParameterValue), BoundType.ClosedOpen);
            Parameters.Add(ParameterType.Form3, new RVParameter(ParameterType.Form3, domainForm3, form3));
            var s = Parameters[ParameterType.Shift];
            var sc = Parameters[ParameterType.Scale];
            // The right end is the expression Shift+Scale bound to the two parameter objects,
            // giving the support (shift, shift + scale].
            var f = new Expression("Shift+Scale");
            f.AddVariable(s, "Shift");
            f.AddVariable(sc, "Scale");
            Domain = new ContinuousDomain(new Expression(s), BoundType.Open, f, BoundType.OpenClosed);

            // Both ends of the support move with shift and scale, so both are non-regular and get
            // their values in EstimateNonregularParameter.
            Parameters[ParameterType.Shift].IsRegular = false;
            Parameters[ParameterType.Scale].IsRegular = false;
        }

        /// <summary>
        /// Смещенный Бета-закон
        /// </summary>
        /// <remarks>Задает Бета-закон распределения с параметрами по умолчанию</remarks>
        /// <remarks>shift: 0</remarks>
        /// <remarks>scale: 1</remarks>
        /// <remarks>form1: 1</remarks>
        /// <remarks>form2: 1</remarks>
        /// <remarks>form3: 1</remarks>
        public RVBeta3()
            : this(0, 1, 1, 1, 1)
        {
        }

        #endregion
        protected override double FInDomain(double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            var f1 = Parameters[ParameterType.Form].Value;
            var f2 = Parameters[ParameterType.Form2].Value;

            var t = (x - s) / sc;
            // The standardized t in (0, 1] is warped by g before the incomplete beta ratio; with
            // form3 = 1, g(t) = t and this is the ordinary beta law on the support, and form3
            // enters only through g and dg.
            var z = g(t);

            return SpecialFunctions.IncBeta(z, f1, f2) / SpecialFunctions.Beta(f1, f2);
        }

        protected override double fInDomain(double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            var f1 = Parameters[ParameterType.Form].Value;
            var f2 = Parameters[ParameterType.Form2].Value;

            var t = (x - s) / sc;
            var z = g(t);

            // Change of variable: the beta density at z = g(t) times dz/dx from dg.
            return dg(t) * Math.Pow(z, f1 - 1) * Math.Pow(1 - z, f2 - 1) / SpecialFunctions.Beta(f1, f2);
        }


        /// <summary>
        /// Maps t to form3·t/(1 + (form3 - 1)·t), which sends 0 to 0 and 1 to 1; for form3 = 2 and
        /// t = 0.5, w = 1.5 and g = 0.667. A zero denominator yields 0.
        /// </summary>
        private double g(double t)
        {
            var f3 = Parameters[ParameterType.Form3].Value;
            var w = 1 + (f3 - 1) * t;
            return w != 0 ? f3 * t / w : 0;
        }

        /// <summary>
        /// Derivative of g with respect to x: dg/dt simplifies to form3/w², and the chain rule
        /// through t = (x - shift)/scale adds the factor 1/scale.
        /// </summary>
        private double dg(double t)
        {
            var sc = Parameters[ParameterType.Scale].Value;
            var f3 = Parameters[ParameterType.Form3].Value;
            var w = 1 + (f3 - 1) * t;
            return f3 / (w * w) / sc;
        }

        /// <summary>
        /// Shift comes from sample.MeanLeft() and scale from the distance MeanRight() - MeanLeft(),
        /// matching the support (shift, shift + scale]; any other parameter type returns false and
        /// leaves the value unchanged.
        /// </summary>
        protected override bool EstimateNonregularParameter<T>(ParameterType parameterType, Sample<T> sample)
        {
            //Для нерегулярных параметров
            if (parameterType == ParameterType.Shift)
            {
                Parameters[parameterType].Value = sample.MeanLeft();
                return true;
            }
            if (parameterType == ParameterType.Scale)
            {
                Parameters[parameterType].Value = sample.MeanRight() - sample.MeanLeft();
                return true;
            }
            return false;
        }
    }
}
