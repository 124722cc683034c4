/*
 * Describes a set of reals bounded on zero, one or two sides, each bound open or closed, and tests
 * values against it. The constructor used fixes Type as RealAxis, SemiAxis, or Interval or
 * Segment. Before any bound is stored, Side puts each unsided bound type on the side it was
 * passed. Min and Max turn the bounds into the smallest and largest usable values, moving open
 * bounds inward by Step and using Double.MinValue and MaxValue for unbounded sides. IsCorrect
 * compares a value strictly or non-strictly with the bound expressions' values, read on each call.
 */
using System;
using Brarevan.LinearAlgebra;

namespace Brarevan.Optimization
{
    public class ContinuousDomain : Domain
    {
        /// <summary>
        /// Open bounds are moved inward by this step, scaled by Step, in Min and Max. For example,
        /// an open left bound at 0.5 gives Min = 0.5 + 1E-15 and one at 20 gives Min = 20 + 2E-14.
        /// </summary>
        private const double Epsilon = 1E-15;

        /// <summary>
        /// Set once by a constructor; Min, Max and IsCorrect switch on it to pick which bounds
        /// matter.
        /// </summary>
        public DomainType Type { get; private set; }

        private readonly Expression _leftBound;

        private readonly Expression _rightBound;
        private readonly BoundType _leftBoundType;
        private readonly BoundType _rightBoundType;

        /// <summary>
        /// The whole real axis has both bounds infinite and open, but Min and Max report
        /// Double.MinValue and MaxValue instead of the infinities.
        /// </summary>
        public ContinuousDomain()
        {
            Type = DomainType.RealAxis;
            _leftBound = new Expression(Double.NegativeInfinity);
            _rightBound = new Expression(Double.PositiveInfinity);
            _leftBoundType = BoundType.LeftOut;
            _rightBoundType = BoundType.RightOut;
        }

        /// <summary>
        /// A LeftIn or LeftOut type, or a name without a side, makes x the left bound, and RightIn or
        /// RightOut makes it the right bound. The other side is infinite and open.
        /// </summary>
        public ContinuousDomain(Expression x, BoundType boundType)
        {
            Type = DomainType.SemiAxis;
            boundType = Side(boundType, true);
            // RightIn and RightOut pass through Side unchanged and fall to the else branch, which
            // makes x the right bound.
            if (boundType == BoundType.LeftIn || boundType == BoundType.LeftOut)
            {
                _leftBound = x;
                _leftBoundType = boundType;
                _rightBound = new Expression(Double.PositiveInfinity);
                _rightBoundType = BoundType.RightOut;
            }
            else
            {
                _leftBound = new Expression(Double.NegativeInfinity);
                _leftBoundType = BoundType.LeftOut;
                _rightBound = x;
                _rightBoundType = boundType;
            }
        }

        public ContinuousDomain(Expression t0, BoundType t0BoundType, Expression t1, BoundType t1BoundType)
        {
            Expression left = t0, right = t1;
            // Side makes an unsided t0 type a left one and an unsided t1 type a right one, so
            // ClosedOpen on both gives LeftIn for t0 and RightOut for t1.
            BoundType leftType = Side(t0BoundType, true), rightType = Side(t1BoundType, false);
            // The kind is chosen from the sided types, before any swap below.
            if (leftType == BoundType.LeftIn && rightType == BoundType.RightIn)
                Type = DomainType.Segment;
            else
                Type = DomainType.Interval;
            // Bounds are ordered by their values at construction, and each keeps its own bound
            // type, open or closed, on its new side when they are swapped.
            if (left.Value <= right.Value)
            {
                _leftBound = left;
                _rightBound = right;
                _leftBoundType = leftType;
                _rightBoundType = rightType;
            }
            else
            {
                _leftBound = right;
                _rightBound = left;
                // Example: t0 = 5 with LeftIn and t1 = 2 with RightOut give left 2 LeftOut and
                // right 5 RightIn, while Type stays Interval.
                _leftBoundType = rightType == BoundType.RightIn ? BoundType.LeftIn : BoundType.LeftOut;
                _rightBoundType = leftType == BoundType.LeftIn ? BoundType.RightIn : BoundType.RightOut;
            }
        }

        /// <summary>
        /// Gives Core's names without a side (those after RightOut) the side they are passed in,
        /// open or closed as their names say; the four own names are kept.
        /// </summary>
        private static BoundType Side(BoundType type, bool left)
        {
            // The four sided names are returned as given, even a right name passed for the left
            // side.
            if (type <= BoundType.RightOut) return type;
            // On the left, names ordered before ClosedOpen give an open bound, and ClosedOpen and
            // those after it a closed one.
            if (left) return type < BoundType.ClosedOpen ? BoundType.LeftOut : BoundType.LeftIn;
            // On the right, OpenClosed and names ordered after ClosedOpen close the bound;
            // ClosedOpen and the other names before it leave it open.
            return type == BoundType.OpenClosed || type > BoundType.ClosedOpen ? BoundType.RightIn : BoundType.RightOut;
        }

        /// <summary>
        /// Epsilon times the bound's magnitude when that is above 1, so that the step is not lost
        /// to rounding. A bound at Double.MinValue or MaxValue, as Min and Max give an unbounded
        /// side, or an infinite one keeps the plain Epsilon.
        /// </summary>
        private static double Step(double bound)
        {
            // A NaN bound also fails this comparison and gets the plain Epsilon.
            return Math.Abs(bound) < Double.MaxValue ? Epsilon * Math.Max(1, Math.Abs(bound)) : Epsilon;
        }

        public override Double Min
        {
            get
            {
                // NaN is returned only when Type matches none of the cases below.
                double min=Double.NaN;

                switch (Type)
                {
                    case DomainType.RealAxis:
                        min = Double.MinValue;
                        break;
                    case DomainType.SemiAxis:
                        // For a semi-axis, an infinite left bound means the bound is on the right,
                        // so this side reports Double.MinValue; a finite one is the real left
                        // bound.
                        if (double.IsNegativeInfinity(_leftBound.Value) == true)
                            min = Double.MinValue;
                        else
                        {
                            if (_leftBoundType == BoundType.LeftIn)
                            {
                                min = _leftBound.Value;
                            }
                            else
                            {
                                min = _leftBound.Value + Step(_leftBound.Value);
                            }
                        }
                        break;
                    case DomainType.Interval:
                    case DomainType.Segment:
                        // Both bounds come from the caller, so there is no infinity test here. An
                        // open left bound at -2 gives Min = -2 + 2E-15.
                        if (_leftBoundType == BoundType.LeftIn)
                        {
                            min = _leftBound.Value;
                        }
                        else
                        {
                            min = _leftBound.Value + Step(_leftBound.Value);
                        }
                        break;
                }

                return min;
            }
        }

        public override Double Max
        {
            get
            {
                double max = Double.NaN;
                switch (Type)
                {
                    case DomainType.RealAxis:
                        max = Double.MaxValue;
                        break;
                    case DomainType.SemiAxis:
                        if (double.IsPositiveInfinity(_rightBound.Value) == true)
                            max = Double.MaxValue;
                        else
                        {
                            if (_rightBoundType == BoundType.RightIn)
                            {
                                max = _rightBound.Value;
                            }
                            else
                            {
                                // An open right bound at 4 gives Max = 4 - 4E-15, and one at 0.25
                                // gives 0.25 - 1E-15.
                                max = _rightBound.Value - Step(_rightBound.Value);
                            }
                        }
                        break;
                    case DomainType.Interval:
                    case DomainType.Segment:
                        if (_rightBoundType == BoundType.RightIn)
                        {
                            max = _rightBound.Value;
                        }
                        else
                        {
                            max = _rightBound.Value - Step(_rightBound.Value);
                        }
                        break;
                }
                return max;
            }
        }

        public override Boolean IsCorrect(Double value)
        {
            bool inside;
            // NaN and both infinities are rejected before Type is looked at, even for the real
            // axis.
            if (Double.IsNaN(value) || Double.IsInfinity(value))
            {
                return false;
            }
            else
            {
                inside = false;
                switch (Type)
                {
                    case DomainType.RealAxis:
                        inside = true;
                        break;
                    case DomainType.SemiAxis:
                        // The right bound tells which side is finite: positive infinity there
                        // means the bound is on the left.
                        if (double.IsPositiveInfinity(_rightBound.Value) == true)
                        {
                            if (_leftBoundType == BoundType.LeftIn)
                            {
                                inside = value >= _leftBound.Value;
                            }
                            else
                            {
                                inside = value > _leftBound.Value;
                            }
                        }
                        else
                        {
                            if (_rightBoundType == BoundType.RightIn)
                            {
                                inside = value <= _rightBound.Value;
                            }
                            else
                            {
                                inside = value < _rightBound.Value;
                            }
                        }
                        break;
                    case DomainType.Interval:
                        // These three checks cover the open and half-open mixes; the constructor
                        // makes a LeftIn with RightIn pair a Segment. A pair that matches none of
                        // them leaves inside false.
                        if ((_leftBoundType == BoundType.LeftOut) && (_rightBoundType == BoundType.RightOut))
                        {
                            inside = (_leftBound.Value < value) && (value < _rightBound.Value);
                        }
                        if ((_leftBoundType == BoundType.LeftIn) && (_rightBoundType == BoundType.RightOut))
                        {
                            inside = (_leftBound.Value <= value) && (value < _rightBound.Value);
                        }
                        if ((_leftBoundType == BoundType.LeftOut) && (_rightBoundType == BoundType.RightIn))
                        {
                            inside = (_leftBound.Value < value) && (value <= _rightBound.Value);
                        }
                        break;
                    case DomainType.Segment:
                        {
                            inside = (_leftBound.Value <= value) && (value <= _rightBound.Value);
                        }
                        break;
                }
                return inside;
            }
        }

        /// <summary>
        /// Shows Min and Max, so open bounds appear already shifted inward and unbounded sides as
        /// Double.MinValue or MaxValue, and the brackets are square whatever the bound types.
        /// </summary>
        public override string ToString()
        {
            return "[" + Min + "; " + Max + "]";
        }
    }
}
