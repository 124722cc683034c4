/*
 * Class-level attribute that holds covariate function names, each resolved when the attribute is
 * constructed.
 */
using System;

namespace Brarevan.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CovariateFunctionsAttribute : Attribute
    {
        private String[] _names;
        public String[] Names
        {
            get { return _names; }
            private set { _names = value; }
        }

        public CovariateFunctionsAttribute(params String[] names)
        {
            // Each key passed in is replaced by its Utilites.GetResource value, keeping the
            // original order.
            Names = new String[names.Length];
            for (int i = 0; i < names.Length; i++)
	        {
		        Names[i] = Utilites.GetResource(names[i]);
	        }          
        }
    }
}
