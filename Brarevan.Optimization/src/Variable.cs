/*
 * Pairs a VariableType with a Domain and decides whether a value is allowed: Fixed rejects every
 * value, Domain defers to the domain's IsCorrect, and any other type accepts all. With no
 * arguments a variable is Free over the whole real axis.
 */
namespace Brarevan.Optimization
{
    public class Variable
    {
        public VariableType Type { get; private set; }
        public Domain Domain { get; private set; }

        public Variable(VariableType type, Domain domain)
        {
            Type = type;
            Domain = domain;
        }

        public Variable(VariableType type) : this(type, new ContinuousDomain()) { }

        public Variable() : this(VariableType.Free) { }

        public bool IsCorrect(double value)
        {
            switch (Type)
            {
                case VariableType.Fixed:
                    return false;
                case VariableType.Domain:
                    return Domain.IsCorrect(value);
                default:
                    return true;
            }
        }
    }
}
