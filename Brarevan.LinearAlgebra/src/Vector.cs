#define DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Brarevan.LinearAlgebra
{
    /// <summary>
    /// Vector whose storage can be shared by copies until one of them is written. Debug.Assert
    /// checks in this file run in every build, because DEBUG is defined at the top.
    /// </summary>
    public sealed class Vector : IFormattable, IXmlSerializable, IEnumerable<double>
    {
        /// <summary>
        /// Backing storage, possibly shared with copies. Links counts the vectors holding it.
        /// </summary>
        internal MemoryPool Pool;
        public int Size { get; private set; }

        #region Constructor / Destructor

        ///<summary>
        /// Constructs a <see cref="Vector"/> of desired size.
        ///</summary>
        ///<param name="size">Size of the <see cref="Vector"/> (must be greater than 0).</param>
        public Vector(int size)
        {
            Size = size;
            Allocate(size);
        }

        ///<summary>
        /// Constructs a <see cref="Vector"/> from a list of doubles.
        ///</summary>
        ///<param name="data">List of doubles to initialize the <see cref="Vector"/> with.</param>
        public Vector(params double[] data)
        {
            Size = data.Length;
            Pool = null;
            Allocate(Size);
            // Clones the caller's array so that later changes to it don't reach the vector.
            Pool.Data = (double[])data.Clone();
        }

        ///<summary>
        /// Copy constructor.
        ///</summary>
        ///<param name="v">Other <see cref="Vector"/> to copy from.</param>
        public Vector(Vector v)
        {
            Size = v.Size;
            // Shares the source's storage instead of copying it and counts the extra holder in
            // Links. Indexer writes, Initial and Copy later split the two apart.
            Pool = v.Pool;
            if (Pool != null)
                lock (Pool)
                    Pool.Links += 1;
        }

        ///<summary>
        /// Empty constructor. Allowed for xml serialization purposes.
        ///</summary>
        public Vector()
        { }

        ///<summary>
        /// Destructor.
        ///</summary>
        ~Vector()
        {
            // Drops this vector's link when it is collected.
            Deallocate();
        }

        #endregion

        #region Private Methods

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Allocates a new chunk of memory from the <see cref="MemoryPool"/> or creates a new one.
        /// </summary>
        /// <param name="newSize">Size of the new chunk. Must be at least 1 (&gt; 0).</param>
        /// <exception cref="ArgumentException">Size is not greater than 0.</exception>
        private void Allocate(int newSize)
        {
            if (newSize < 1)
                throw new ArgumentException("Vector.Allocate: newSize must be greater than 0!");

            // Releases this vector's link to any pool it held before it moves to the new one.
            Deallocate();
            Pool = new MemoryPool(newSize);
        }

        /// <summary>
        /// Deallocates an assigned <see cref="MemoryPool"/> (if present) and removes the link to it.
        /// </summary>
        private void Deallocate()
        {
            if (Pool != null)
            {
                // A link is only removed from the count when other vectors still hold the pool.
                // The reference is cleared either way. The finalizer thread runs this too, so the
                // count is changed under the pool's lock.
                lock (Pool)
                    if (Pool.Links > 1)
                    {
                        Pool.Links--;
                    }
                Pool = null;
            }
        }

        /// <summary>
        /// Allocates a new <see cref="MemoryPool"/> and copies the current <see cref="MemoryPool"/> (if present) to it.
        /// </summary>
        private void AllocAndCopy()
        {
            MemoryPool newPool = new MemoryPool(Size);
            newPool.Data = (double[])Pool.Data.Clone();
            Deallocate();
            Pool = newPool;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the values of an specified <see cref="Vector"/> to the current <see cref="Vector"/>.
        /// </summary>
        /// <param name="source"><see cref="Vector"/> to copy the values from.</param>
        public void Copy(Vector source)
        {
            Debug.Assert(Size == source.Size);
            // Breaks any sharing before the contents are replaced.
            if (Pool == null || Pool.Links > 1)
            {
                Allocate(Size);
            }
            // Allocating first when the pool is shared is required: replacing Data on a shared
            // pool would change every vector linked to it.
            Pool.Data = (double[])source.Pool.Data.Clone();
        }

        ///<summary>
        /// Calculates the squared magnitude of the vector.
        ///</summary>
        ///<returns>Squared magnitude of the vector.</returns>
        public double Square()
        {
            Debug.Assert(!(Pool == null));
            var result = 0.0;
            // Sum of squares. For example, [3; 4] gives 25.
            for (var i = 0; i < Size; i++) result += Pool.Data[i] * Pool.Data[i];
            return result;
        }

        ///<summary>
        /// Initializes the vector.
        ///</summary>
        ///<param name="value">New vector value.</param>
        public void Initial(double value)
        {
            // Gives this vector its own storage before filling it, so that linked copies are left
            // unchanged.
            if (Pool == null || (Pool.Links > 1))
                Allocate(Size);
            for (var i = 0; i < Size; i++) Pool.Data[i] = value;
        }

        /// <summary>
        /// Returns a string representation of the current instance.
        /// </summary>
        /// <param name="format">A numeric format string.</param>
        /// <param name="formatProvider">An object that supplies culture-specific formatting information.</param>
        /// <returns>A string representation of the current instance.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            var result = new StringBuilder();
            result.Append("[");
            // Shows at most the first five elements. A 7-element vector prints as "[1.00; 2.00;
            // 3.00; 4.00; 5.00; ...]" with the default "F" format.
            for (var i = 0; (i < 5) && (i < Size); i++)
                result.Append(string.Format("{0}{1}", Pool.Data[i].ToString(format, formatProvider), (i < Size - 1) ? "; " : ""));
            if (Size > 5)
                result.Append("...");
            result.Append("]");
            return result.ToString();
        }

        /// <summary>
        /// Returns a string representation of the current instance.
        /// </summary>
        /// <param name="format">A numeric format string.</param>
        /// <returns>A string representation of the current instance.</returns>
        public string ToString(string format)
        {
            return ToString(format, null);
        }

        /// <summary>
        /// Returns a string representation of the current instance.
        /// </summary>
        /// <returns>A string representation of the current instance.</returns>
        public override string ToString()
        {
            return ToString("F", null);
        }
        #endregion

        #region Operators

        /// <summary>
        /// Adds two vectors.
        /// </summary>
        /// <param name="a">First operand.</param>
        /// <param name="b">Second operand.</param>
        /// <returns>The result of the vector addition.</returns>
        public static Vector operator +(Vector a, Vector b)
        {
            Debug.Assert(a.Size == b.Size);
            Debug.Assert((a.Pool != null) && (b.Pool != null));
            // The result always gets fresh storage, so the operands are never changed.
            var result = new Vector(a.Size);
            for (int i = 0; i < a.Size; i++)
                result.Pool.Data[i] = a.Pool.Data[i] + b.Pool.Data[i];
            return result;
        }

        /// <summary>
        /// Subtracts two vectors.
        /// </summary>
        /// <param name="a">First operand.</param>
        /// <param name="b">Second operand.</param>
        /// <returns>The result of the vector subtraction.</returns>
        public static Vector operator -(Vector a, Vector b)
        {
            Debug.Assert(a.Size == b.Size);
            Debug.Assert((a.Pool != null) && (b.Pool != null));
            var result = new Vector(a.Size);
            for (int i = 0; i < a.Size; i++)
                result.Pool.Data[i] = a.Pool.Data[i] - b.Pool.Data[i];
            return result;
        }

        /// <summary>
        /// Scales the <see cref="Vector"/> by an scalar.
        /// </summary>
        /// <param name="a"><see cref="Vector"/> to scale.</param>
        /// <param name="value">Scalar value.</param>
        /// <returns>The result of the scaling operation.</returns>
        public static Vector operator *(Vector a, double value)
        {
            Debug.Assert(!(a.Pool == null));
            var result = new Vector(a.Size);
            for (int i = 0; i < a.Size; i++) result.Pool.Data[i] = a.Pool.Data[i] * value;
            return result;
        }

        /// <summary>
        /// Scales the <see cref="Vector"/> by an scalar.
        /// </summary>
        /// <param name="value">Scalar value.</param>
        /// <param name="a"><see cref="Vector"/> to scale.</param>
        /// <returns>The result of the scaling operation.</returns>
        public static Vector operator *(double value, Vector a)
        {
            // Delegates to the vector-first overload so that both operand orders give the same
            // result.
            return a * value;
        }

        /// <summary>
        /// Scalar product of two vectors.
        /// </summary>
        /// <param name="a">First operand.</param>
        /// <param name="b">Second operand.</param>
        /// <returns>The scalar product of the specified <see cref="Vector"/>s.</returns>
        public static double operator *(Vector a, Vector b)
        {
            Debug.Assert(a.Size == b.Size);
            Debug.Assert((a.Pool != null) && (b.Pool != null));
            double result = 0.0;
            for (int i = 0; i < a.Size; i++)
                result += a.Pool.Data[i] * b.Pool.Data[i];
            return result;
        }

        ///<summary>
        /// Tensor (Kronecker) product of two vectors.
        ///</summary>
        ///<param name="a">First operand.</param>
        ///<param name="b">Second operand.</param>
        ///<returns>The tensor (Kronecker) product of the two vectors.</returns>
        public static Matrix operator &(Vector a, Vector b)
        {
            Debug.Assert((a.Pool != null) && (b.Pool != null));
            // Rows are filled in order, so element a[i]*b[j] lands at index i*b.Size + j. For
            // sizes 2 and 3, a[1]*b[2] is at index 5.
            var result = new Matrix(a.Size, b.Size);
            var index = 0;
            for (var i = 0; i < result.Rows; i++)
                for (var j = 0; j < result.Columns; j++)
                    result.Pool.Data[index++] = a.Pool.Data[i] * b.Pool.Data[j];
            return result;
        }
        #endregion

        #region Indexers

        /// <summary>
        /// Accesses an element on an specified index.
        /// </summary>
        /// <param name="index">Index of the element.</param>
        /// <returns>A <see cref="double"/> with the specified element.</returns>
        public double this[int index]
        {
            get
            {
                Debug.Assert(!(Pool == null));
                Debug.Assert((index < Size));
                return Pool.Data[index];
            }
            set
            {
                if (Pool != null)
                {
                    Debug.Assert((index < Size));
                    // Every write first moves this vector onto its own copy of the storage, so
                    // vectors still linked to the old pool keep their values. Writes to a vector
                    // with no pool are ignored.
                    AllocAndCopy();
                    Pool.Data[index] = value;
                }
            }
        }

        #endregion

        #region Equality Operators

        /// <summary>
        /// Determines whether the specified <see cref="Vector"/> is equal to the current <see cref="Vector"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            var target = obj as Vector;
            if (target == null) return false;

            if (Size != target.Size)
                return false;
            // Exact element comparison, so a vector holding NaN never equals another vector.
            for (var i = 0; i < Size; i++)
                if (Pool.Data[i] != target.Pool.Data[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="Vector"/>.</returns>
        public override int GetHashCode()
        {
            // Equal vectors give equal text, so they hash alike. Vectors that differ only after
            // the fifth element, or beyond the format's precision, share a hash.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Compares two vector for equality.
        /// </summary>
        /// <param name="a">First vector to compare.</param>
        /// <param name="b">Second vector to compare.</param>
        /// <returns>true if the two vectors are equal; otherwise, false.</returns>
        public static bool operator ==(Vector a, Vector b)
        {
            // Two null references are equal, and null never equals a vector. If only b is null,
            // Equals returns false.
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null)) return true;
            if (ReferenceEquals(a, null)) return false;
            return a.Equals(b);
        }

        /// <summary>
        /// Compares two vectors for non equality
        /// </summary>
        /// <param name="a">First vector to compare.</param>
        /// <param name="b">Second vector to compare.</param>
        /// <returns>true if the two vectors aren't equal; otherwise, false.</returns>
        public static bool operator !=(Vector a, Vector b)
        {
            return !(a == b);
        }
        #endregion

        #region IXmlSerializable

        ///<summary>
        ///This method is reserved and should not be used. When implementing the <see cref="IXmlSerializable"/> interface, you should return null (Nothing in Visual Basic) from this method, and instead, if specifying a custom schema is required, apply the <see cref="XmlSchemaProviderAttribute"/> to the class.
        ///</summary>
        ///<returns>
        ///An <see cref="XmlSchema"/> that describes the XML representation of the object that is produced by the <see cref="IXmlSerializable.WriteXml(XmlWriter)"/> method and consumed by the <see cref="IXmlSerializable.ReadXml(XmlReader)"/> method.
        ///</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        ///<summary>
        /// Generates an object from its XML representation.
        ///</summary>
        ///<param name="reader"><see cref="XmlReader"/> stream from which the object is deserialized.</param>
        public void ReadXml(XmlReader reader)
        {
            // Consumes the wrapper element that the serializer writes around WriteXml's output,
            // then expects Size before Data in that order.
            reader.ReadStartElement();
            reader.ReadStartElement("Size");
            Size = reader.ReadContentAsInt();
            // Allocate rejects sizes below 1, so a stored size of 0 throws here.
            Allocate(Size);
            reader.ReadEndElement();
            reader.ReadStartElement("Data");
            var data = reader.ReadContentAsString();
            var sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            switch (sep)
            {
                case ".":
                    data = data.Replace(',', '.');
                    break;
                case ",":
                    data = data.Replace('.', ',');
                    break;
                default:
                    throw new FormatException(string.Format("Vector.ReadXml: unknown NumberDecimalSeparator '{0}'", sep));
            }
            // Values are split on single spaces, matching what WriteXml emits. Their count must
            // equal the Size read above.
            var values = data.Split(' ');
            Debug.Assert(Size == values.Length);
            for (var i = 0; i < Size; ++i)
            {
                Pool.Data[i] = Convert.ToDouble(values[i]);
            }
            reader.ReadEndElement();
            reader.ReadEndElement();
        }

        ///<summary>
        /// Converts an object into its XML representation.
        ///</summary>
        ///<param name="writer"><see cref="XmlWriter"/> stream to which the object is serialized.</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Size");
            writer.WriteValue(Size);
            writer.WriteEndElement();
            writer.WriteStartElement("Data");
            for (int i = 0; i < Pool.Data.Length; i++)
            {
                // WriteValue writes doubles in XML's culture-independent form, which ReadXml maps
                // back to the local separator.
                writer.WriteValue(Pool.Data[i]);
                if (i < Pool.Data.Length - 1)
                    writer.WriteWhitespace(" ");
            }
            writer.WriteEndElement();
        }
        #endregion

        #region IEnumerable<double> Members

        public IEnumerator<double> GetEnumerator()
        {
            // The lock on the array stays held across yields until enumeration ends or the
            // enumerator is disposed. Enumeration covers the array's full length.
            lock (Pool.Data.SyncRoot)
            {
                foreach (var t in Pool.Data)
                {
                    yield return t;
                }
            }
        }
        #endregion


    }
}
