/*
 * A closed interval of doubles whose endpoints are put in order when it is built. Membership
 * includes both ends, and equality compares the two endpoints by value.
 */
using System;

namespace Brarevan.Optimization
{
    [System.Diagnostics.DebuggerDisplay("[{A}; {B}]")]
    public sealed class Interval
    {
        public Double A { get; private set; }
        public Double B { get; private set; }

        public Interval(Double a, Double b)
        {
            // A NaN endpoint fails this test, so the pair is stored swapped.
            if (a <= b)
            {
                A = a;
                B = b;
            }
            else
            {
                A = b;
                B = a;
            }
        }

        public Boolean IsContain(Double x)
        {
            // Both ends count: for [1; 3], 1 and 3 are contained; NaN never is.
            return (A <= x && x <= B);
        }

        public override String ToString()
        {
            return "[" + A + "; " + B + "]";
        }

        public Boolean Equals(Interval other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return A == other.A && B == other.B;
        }

        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(Interval)) return false;
            return Equals((Interval)obj);
        }

        public override Int32 GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply by 397 wrap instead of throwing.
                return (A.GetHashCode() * 397) ^ B.GetHashCode();
            }
        }

        /// <summary>
        /// Object.Equals handles null on either side, then calls Equals(Object), which requires the
        /// exact Interval type.
        /// </summary>
        public static Boolean operator ==(Interval left, Interval right)
        {
            return Equals(left, right);
        }

        public static Boolean operator !=(Interval left, Interval right)
        {
            return !Equals(left, right);
        }
    }
}
