/*
 * Holds covariate data. Covariate pairs a scalar Value with a vector X, orders by Value alone and
 * round-trips through XML. CovariateValues collects the distinct values that one covariate
 * component takes across all stresses of a plan's groups.
 */
using System;
using System.Collections.Generic;

namespace Brarevan.Core
{
    public sealed class Covariate : IComparable<Covariate>, Optimization.IValue, System.Xml.Serialization.IXmlSerializable
    {
        #region Properties

        public LinearAlgebra.Vector X { get; private set; }
        public double Value { get; private set; }
        #endregion

        #region .ctor

        public Covariate(double value, LinearAlgebra.Vector x)
        {
            if (x == null) throw new ArgumentNullException("x");
            Value = value;
            X = x;
        }
        /// <summary>
        /// Leaves X null until ReadXml fills it. XmlSerializer needs a parameterless constructor
        /// for IXmlSerializable types.
        /// </summary>
        public Covariate()
        { }
        #endregion

        #region IComparable<Covariate> Members

        /// <summary>
        /// Compares by Value only, so covariates with different X can compare equal. If either
        /// Value is NaN, the result is 1.
        /// </summary>
        public int CompareTo(Covariate other)
        {
            if (Value < other.Value) return -1;
            else if (Value == other.Value) return 0;
            else return 1;
        }

        #endregion
        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads in the order WriteXml writes: the wrapping element, then Value parsed with
        /// invariant culture, then a new Vector read from the reader, then the closing wrapper.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            reader.ReadStartElement();
            reader.ReadStartElement("Value");
            Value = System.Convert.ToDouble(reader.ReadContentAsString(), System.Globalization.CultureInfo.InvariantCulture);
            reader.ReadEndElement();
            X = new LinearAlgebra.Vector();
            X.ReadXml(reader);
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Value");
            writer.WriteValue(Value);
            writer.WriteEndElement();
            writer.WriteStartElement("X");
            X.WriteXml(writer);
            writer.WriteEndElement();
        }

        #endregion
    }

    public class CovariateValues
    {
        #region Properties

        public string Name { get; private set; }

        public SortedSet<double> Values { get; private set; }

        public double SelectedValue { get; set; }

        #endregion

        /// <summary>
        /// Name is the 1-based component index. Example: number 0 with X[0] values 2, 1, 2 gives
        /// Name "1", Values {1, 2} and SelectedValue 1. With no stresses the set is empty and Min
        /// gives 0.
        /// </summary>
        public CovariateValues(PlanExperiment plan, int number)
        {
            Name = (number + 1).ToString();
            Values = new SortedSet<double>();
            foreach (var group in plan.Groups)
            {
                foreach (var covariate in group.Stresses)
                {
                    Values.Add(covariate.X[number]);
                }
            }
            SelectedValue = Values.Min;
        }

    }
}
