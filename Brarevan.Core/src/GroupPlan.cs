using System;
using System.Collections.Generic;
using System.Xml;
using Wintellect.PowerCollections;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Brarevan.Core
{
	/// <summary>
	/// Composition of closely defined stresses.
	/// </summary>
	public class GroupPlan : IXmlSerializable
	{
		/// <summary>
		/// Items are kept in sort order, and an item that compares equal to one already present is
		/// not stored twice.
		/// </summary>
		public OrderedSet<Covariate> Stresses
		{
			get;
			private set;
		}

		public int StressNumber
		{
			get
			{
				return Stresses.Count;
			}
		}

		/// <summary>
		/// The given set is stored as is, not copied, so later changes through either reference are
		/// seen by both.
		/// </summary>
		public GroupPlan(OrderedSet<Covariate> stresses)
		{
			if (stresses == null)
				throw new ArgumentNullException("stresses");

			Stresses = stresses;
		}

		public GroupPlan() : this(new OrderedSet<Covariate>()) { }


		/// <summary>
		/// Adds the specified stress to the collection of group stresses.
		/// </summary>
		/// <param name="stress">The stress to be added to the group.</param>
		/// <exception cref="System.ArgumentNullException"></exception>
		public void AddStress(Covariate stress)
		{
			// Null stresses are rejected here, so Stresses can only gain null through a set passed
			// to the constructor.
			if (stress == null)
				throw new ArgumentNullException("stress");

			Stresses.Add(stress);
		}

		/// <summary>
		/// Deletes the specified stress to the collection of group stresses.
		/// </summary>
		/// <param name="stress">The stress to be deleted from the group.</param>
		public void DeleteStress(Covariate stress)
		{
			// Removing a stress that is not in the group does nothing.
			Stresses.Remove(stress);
		}

		/// <summary>
		/// This method is reserved and should not be used.
		/// </summary>
		/// <returns></returns>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Generates an object from its XML representation.
		/// </summary>
		/// <param name="reader">The XmlReader stream from which the object is deserialized.</param>
		public void ReadXml(XmlReader reader)
		{
			// The first call consumes the element that wraps this object, the second the
			// "Stresses" element written by WriteXml; both end elements are read at the end.
			reader.ReadStartElement();
			reader.ReadStartElement();

			// Covariate.ReadXml must move the reader past each "Covariate" element, or this loop
			// never ends. Items read here are added to the stresses already held; the set is not
			// cleared first.
			while (reader.IsStartElement("Covariate"))
			{
				Covariate stress = new Covariate();
				stress.ReadXml(reader);

				Stresses.Add(stress);
			}

			reader.ReadEndElement();
			reader.ReadEndElement();
		}

		/// <summary>
		/// Converts an object into its XML representation.
		/// </summary>
		/// <param name="writer">The XmlWriter stream to which the object is serialized.</param>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Stresses");

			foreach (Covariate stress in Stresses)
			{
				// Each Covariate's own WriteXml writes only the content, so the element name is
				// written here to match what ReadXml expects.
				writer.WriteStartElement("Covariate");

				stress.WriteXml(writer);

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

	}
}
