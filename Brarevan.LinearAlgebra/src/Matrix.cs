#define DEBUG

using System;
using System.Diagnostics;
using System.Text;

namespace Brarevan.LinearAlgebra
{
    /// <summary>
    /// Matrix.
    /// </summary>
    public sealed class Matrix : IFormattable
    {
		#region Поля
		/// <summary>
		/// Пул памяти.
		/// </summary>
		internal MemoryPool Pool;
		
        /// <summary>
        /// Размер .
        /// </summary>
        int size;

        /// <summary>
        /// строки .
        /// </summary>
        int rows;

        /// <summary>
        /// Колонка .
        /// </summary>
        int columns;
		#endregion

		#region Свойства
        /// <summary>
        /// Gets the rows.
        /// </summary>
        /// <value>
        /// The rows.
        /// </value>
        public int Rows
        {
            get { return this.rows; }
            internal set { this.rows = value; }
        }

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <value>
        /// The columns.
        /// </value>
        public int Columns
        {
            get { return this.columns; }
            internal set { this.columns = value; }
        }
		#endregion
		
		#region Методы
        /// <summary>
        /// Выделяет the memory.
        /// </summary>
        /// <param name='newSize'>
        /// New size.
        /// </param>
        void Allocate(int newSize)
        {
            // Sizes below 1 throw, so a matrix with zero rows or zero columns cannot be built
            // through the public constructors.
            if (newSize < 1)
                throw new ArgumentException("Matrix.Allocate: newSize must be greater than 0!");

            // Dropping the old pool first gives back this matrix's share, so other matrices on
            // that pool keep their data and a lower link count.
            Deallocate();
            this.Pool = new MemoryPool(newSize);
        }

        /// <summary>
        /// Deallocates this instance.
        /// </summary>
        void Deallocate()
        {
            if (this.Pool != null)
            {
                // Only a shared pool has its count lowered; an unshared one is simply let go with
                // the reference. The finalizer thread runs this too, so the count is changed under
                // the pool's lock.
                lock (this.Pool)
                    if (this.Pool.Links > 1)
                        this.Pool.Links--;
                this.Pool = null;
            }
        }

        /// <summary>
        /// Alloc An copy.
        /// </summary>
        void AllocAndCopy()
        {
            var mem = new MemoryPool(this.size);
            // The clone must be taken before Deallocate clears Pool. The new pool starts with
            // Links = 1, so this matrix writes to a private array and former sharers keep the old
            // values.
            mem.Data = (double[])Pool.Data.Clone();
            Deallocate();
            this.Pool = mem;
        }
		#endregion

		#region Конструктроры
		
		/// <summary>
		/// Предотвращается from creating image.
		/// </summary>
		 private Matrix() { }
		
		/// <summary>
        /// Initializes a new instance of the <see cref="Brarevan.LinearAlgebra.Matrix"/> class.
        /// </summary>
        /// <param name='rows'>
        /// Rows.
        /// </param>
        /// <param name='columns'>
        /// Columns.
        /// </param>
        public Matrix(int rows, int columns)
        {
            this.Rows = rows;
            this.Columns = columns;
            // Elements are stored row-major: (r, c) sits at r * Columns + c, so a 3 x 4 matrix
            // holds 12 values and (1, 2) is at index 6.
            this.size = rows * columns;
            this.Pool = null;
            Allocate(this.size);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Brarevan.LinearAlgebra.Matrix"/> class.
        /// </summary>
        /// <param name='rows'>
        /// Rows.
        /// </param>
        /// <param name='columns'>
        /// Columns.
        /// </param>
        /// <param name='data'>
        /// Data.
        /// </param>
        public Matrix(int rows, int columns, double[] data)
        {
            this.Rows = rows;
            this.Columns = columns;
            this.size = rows * columns;
            this.Pool = null;
            Allocate(this.size);
            // This file defines DEBUG at the top, so Debug.Assert calls here are compiled in
            // whatever the build configuration.
            System.Diagnostics.Debug.Assert(this.size == data.Length);
            // The caller's array is cloned, so later changes to it do not reach the matrix.
            this.Pool.Data = (double[])data.Clone();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Brarevan.LinearAlgebra.Matrix"/> class.
        /// </summary>
        /// <param name='A'>
        /// A.
        /// </param>
        public Matrix(Matrix A)
        {
            this.Rows = A.Rows;
            this.Columns = A.Columns;
            this.size = Rows * Columns;
            // The pool is shared, not copied, and its count raised, so a later write through
            // either matrix copies the data first.
            this.Pool = A.Pool;
            if (this.Pool != null)
                lock (this.Pool)
                    this.Pool.Links++;
        }

        /// <summary>
        /// Releases the memory pool of this instance.
        /// </summary>
        ~Matrix()
        {
            // The finalizer lowers the shared count, so the remaining sharers of the pool can
            // write without copying once they are the last owner.
            Deallocate();
        }
		#endregion

		#region Copy&Initial

        /// <summary>
        /// Копирования the specified source.
        /// </summary>
        /// <param name='source'>
        /// Source.
        /// </param>
        public void Copy(Matrix source)
        {
            System.Diagnostics.Debug.Assert(this.Columns == source.Columns && this.Rows == source.Rows);
            // A shared or missing pool is replaced before writing, so other owners keep their
            // data.
            if (this.Pool == null || this.Pool.Links > 1)
                Allocate(this.size);
            // Data is replaced by a clone rather than filled, so this and source never share an
            // array afterwards.
            this.Pool.Data = (double[])source.Pool.Data.Clone();
        }

        /// <summary>
        /// Fills the from array.
        /// </summary>
        /// <param name='array'>
        /// Array.
        /// </param>
        public void FillFromArray(double[] array)
        {
            System.Diagnostics.Debug.Assert(this.size == array.Length);
            if (this.Pool == null || this.Pool.Links > 1)
                Allocate(this.size);
            for (int i = 0; i < this.size; i++) // for i in 0...size - 1
                this.Pool.Data[i] = array[i];
        }
		#endregion

		#region Определитель
        /// <summary>
        /// Trace of the specified matrix.
        /// </summary>
        public double Trace()
        {
            System.Diagnostics.Debug.Assert(this.Pool != null);
            // A non-square matrix gives 0.0 rather than an error.
            if (this.Rows != this.Columns)
                return 0.0;

            double tr = 0.0;
            // Stepping by Columns + 1 visits only the diagonal: in a 3 x 3 matrix, indices 0, 4
            // and 8.
            int nextRow = this.Columns + 1;
            for (int i = 0; i < this.size; i += nextRow)
                tr += this.Pool.Data[i];
            return tr;
        }

        /// <summary>
        /// Triangulates the specified matrix и subtract the результат in the same matrix.
        /// </summary>
        public void Triangulate()
        {
            // Elimination runs in place, so a shared pool is first copied to a private one.
            if (this.Pool == null || this.Pool.Links > 1)
                AllocAndCopy();
            // n is the flat index of the diagonal element (k, k) and advances by Columns + 1 each
            // step.
            for (int n = 0, k = 0; k < Rows; n += 1 + Columns, k++)
            {
                int i1 = n; // в ведущем подстолбце находим qa1 qa2,...,qan - максимальный по модулю элемент
                if (Math.Abs(Pool.Data[n]) < float.Epsilon)
                {
                    for (int i = n + Columns, j = k + 1; j < Rows; i += Columns, j++)
                        if (Math.Abs(Pool.Data[i]) > float.Epsilon)
                            i1 = i;
                    // The pivot row is swapped into row k, one of the two negated so that the
                    // determinant keeps its value.
                    for (int i = 0; i1 != n && i < Columns - k; i++)
                    {
                        double t = Pool.Data[n + i];
                        Pool.Data[n + i] = Pool.Data[i1 + i];
                        Pool.Data[i1 + i] = -t;
                    }
                    i1 = n;
                }
                
                // для всех строк ниже (k + 1) текущей k-й прибавляем k-ю строку, умноженнй на r = Pool.Data[k + 1, n] / Pool.Data[k, n]
                for (int j = n, j1 = k; j1 < Rows; j += Columns, j1++)
                {
                    // The pivot row itself and rows already zero in this column are left alone.
                    if (j != i1 && Math.Abs(Pool.Data[j]) > float.Epsilon)
                    {
                        double r = Pool.Data[j] / Pool.Data[i1];
                        // Subtracting r times the pivot row zeroes entry j; the update covers Rows
                        // - k entries from the pivot column rightwards.
                        for (int i = 0; i < Rows - k; i++)
                            Pool.Data[j + i] -= Pool.Data[i1 + i] * r;
                    }
                }
            }
        }
		#endregion

		#region Pseudoinverse

        /// <summary>
        /// Find max norm столбца in submatrix, return его порядковый номер и норму.
        /// </summary>
        /// <param name='k'>
        /// Параметр mean ref, нужен для возращения порядкового номера.
        /// </param>
        private double MaxNorma(ref int k)
        {
            double max = 0.0;
            // On entry k is one-based (column k - 1 is the first searched); on return it holds a
            // zero-based column index. If every sub-column is zero, k becomes k - 1 and 0.0 is
            // returned.
            int index = k - 1;
            // The buffer holds the part of a column from row k - 1 down.
            var buf = new Vector(this.Rows - (k - 1));
            for (int i = k - 1; i < this.Columns; i++)
            {
                for (int j = k - 1; j < this.Rows; j++)
                    buf[j - (k - 1)] = this[j, i];

                if( Math.Sqrt(buf.Square()) > max)
                {
                    max = Math.Sqrt(buf.Square());
                    index = i;        
                }
            }
            k = index;
            return max;
        }

        /// <summary>
        /// Меняет местами столбцы mean matrix(переставляет в new место).
        /// </summary>
        /// <param name='i'>
        /// Number.
        /// </param>
        /// <param name='j'>
        /// Number.
        /// </param>
        bool Permutation(int i, int j)
        {
            // Meant to be called on an identity matrix; it turns it into the matrix that swaps i
            // and j. Indices at or past Rows give false and leave the matrix unchanged.
            if (i >= this.Rows || j >= this.Rows)
                return false;

            this[i, i] = 0.0;
            this[i, j] = 1.0;
            this[j, j] = 0.0;
            this[j, i] = 1.0;
            return true;
        }

        /// <summary>
        /// Ранг this matrix.
        /// </summary>
        public int Rank()
        {
            var A = new Matrix(this.Rows, this.Columns);
            A.Copy(this);
            var V = new Matrix(this.Rows, this.Rows);
            var S = new Matrix(this.Columns, this.Columns);
            var S_l = new Matrix(this.Rows, this.Rows);

            // Rank reduces a copy of the matrix with column and row swaps and Householder
            // reflections; the number of steps before the remaining block vanishes is the rank.
            V.Identity();
            S.Identity();
            S_l.Identity();

            int k = 0;
            for (; k < this.Rows; k++)
            {
                var B = new Matrix(this.Rows - k, this.Rows - k);
                var u = new Vector(this.Rows - k);

                // V, S and S_l are reset every step because the previous step wrote into them.
                V.Identity();
                S.Identity();
                S_l.Identity();
                B.Identity();
                u.Initial(0.0);

                // MaxNorma takes k + 1 because it counts from one, so the search starts at row and
                // column k.
                int numberMax = k + 1;
                double max = A.MaxNorma(ref numberMax);

                // When every remaining sub-column has norm below 1e-12, the k steps done so far
                // are the rank.
                if (max < 1e-12)
                    break;

                if (k != numberMax)
                {
                    // The swap is built inside Debug.Assert, so it runs only because this file
                    // defines DEBUG.
                    Debug.Assert(S.Permutation(k, numberMax), "Ошибка при псевдообращении: При попытке формирования матрицы перестановок Si номера переставляемых столбцов больше размерности матрицы");
                    // Multiplying by S on the right swaps columns k and numberMax; each operator
                    // returns a new matrix, so A is rebound, not changed in place.
                    A *= S;
                }

                numberMax = k;
                max = Math.Abs(A[k, k]);
                for (int i = k + 1; i < A.Rows; ++i)
                    if (Math.Abs(A[i, k]) > max)
                    {
                        max = Math.Abs(A[i, k]);
                        numberMax = i;
                    }
                    
                Debug.Assert(max >= 1e-12, "Ошибка при псевдообращении: Не обнаружено ни одного ненулевого элемента в ведущем подстолбце");

                if (k != numberMax)
                {
                    Debug.Assert(S_l.Permutation(k, numberMax), "Ошибка работы с матрицей: При попытке формирования матрицы перестановок S_L_i номера переставляемых столбцов больше размерности матрицы");
                    // Multiplying by S_l on the left swaps rows k and numberMax, bringing the
                    // largest entry of column k to the diagonal.
                    A = S_l * A;
                }

                for (int i = k; i < A.Rows; ++i)
                    u[i - k] = A[i, k];
                // w = u - |u| e1. For u = (3, 4), |u| = 5 and w = (-2, 4); the reflection then
                // maps u to (5, 0).
                max = Math.Sqrt(u.Square());
                var w = new Vector(u);
                w[0] -= max;
                max = Math.Sqrt(w.Square());

                // A near-zero w means u is already a non-negative multiple of e1, so no reflection
                // is needed for this column.
                if (max <= 1e-12)
                    continue;

                for (int i = k; i < A.Rows; ++i)
                    w[i - k] = w[i - k] / max;
				
				// The lower-right block of V becomes I - 2 w w^T with w of unit length; rows and
				// columns before k stay those of the identity.
				for(int i = 0; i < A.Rows - k; ++i)
					for(int j = 0; j < A.Rows - k; ++j)
						V[k + i, k + j] = - 2.0 * w[i] * w[j];
                
				for(int i = 0; i < A.Rows - k; i++)
					V[k + i, k + i] += 1.0;
                
				A = V * A;
            }
            // k is the step at which the loop broke, or Rows if it never broke.
            return k;
        }
        #endregion

        #region Inverse

        /// <summary>
        /// Determinant.
        /// </summary>
        public double Determinant()
        {
            // A non-square matrix gives 0.0 rather than an error.
            if (this.Rows != this.Columns)
                return 0.0;

            if (this.Rows == 1)
                return this.Pool.Data[0];

            if (this.Rows == 2)
                return this.Pool.Data[0] * this.Pool.Data[3] - this.Pool.Data[2] * this.Pool.Data[1];

            double det = 1.0;
            var triangular = new Matrix(this.Rows, this.Columns);
            triangular.Copy(this);
            // The copy is triangulated so this matrix is not changed; the determinant is the
            // product of the copy's diagonal.
            triangular.Triangulate();
            for (int i = 0; i < this.Rows; i++)
                det *= triangular.Pool.Data[i * (this.Rows + 1)];
            return det;
        }

        /// <summary>
        /// Squares the transpose.
        /// </summary>
        public void SquareTranspose()
        {
            Debug.Assert(this.Rows == this.Columns);
            Debug.Assert(this.Pool != null);
            // The swap runs in place, so the data is first moved to a private pool.
            AllocAndCopy();
            // i walks column i2 above the diagonal and i1 walks row i2 to its left, so each pair
            // (j, i2) and (i2, j) is swapped once.
            for (int i1 = this.Columns, i2 = 1; i2 < this.Rows; i2++)
            {
                for (int i = i2, j = 0; j < i2; j++, i += this.Columns, i1++)
                {
                    double tmp = this.Pool.Data[i];
                    this.Pool.Data[i] = this.Pool.Data[i1];
                    this.Pool.Data[i1] = tmp;
                }
                // After the inner loop i1 sits on (i2, i2); adding Columns - i2 moves it to (i2 +
                // 1, 0). In a 3 x 3 matrix, 4 + 2 = 6.
                i1 += this.Columns - i2;
            }
        }

        /// <summary>
        /// Identity this instance.
        /// </summary>
        public Matrix Identity()
        {
            if (this.Pool == null || this.Pool.Links > 1)
                Allocate(this.size);

            for (int index = 0, i = 0; i < Rows; i++)
                for (int j = 0; j < Columns; j++)
                    this.Pool.Data[index++] = i == j ? 1 : 0;

            // Returns this so a call can be chained.
            return this;
        }

        /// <summary>
        /// Inverse от the specified матрица с help of GaussJordannon's метода.
        /// </summary>
        /// <param name='A'>
        /// Matrix.
        /// </param>
        public void Inverse(Matrix A)
        {
            Debug.Assert(A.Pool != null);
            Debug.Assert(A.Rows == A.Columns);
            // In place, A keeps the old pool through a second owner and this gets a new one.
            if (ReferenceEquals(A, this))
                A = new Matrix(A);

            // A matrix from the private constructor has 0 rows, so the shape test is true and its
            // null pool is never read here.
            if (A.Rows != this.Rows || A.Columns != this.Columns || this.Pool.Links > 1)
                Allocate(A.size);
            // Allocate uses only the size passed in, so the shape fields are set afterwards.
            this.Rows = A.Rows;
            this.Columns = A.Columns;
            this.size = A.size;

            if (Rows == 1)
            {
                Debug.Assert(Math.Abs(A.Pool.Data[0]) >= float.Epsilon);
                this.Pool.Data[0] = 1.0 / A.Pool.Data[0];
                return;
            }

            if (Rows == 2)
            {
                // The 2 x 2 inverse is [d -b; -c a] / det. For [4 7; 2 6], det = 10 and the result
                // is [0.6 -0.7; -0.2 0.4].
                double det = A.Pool.Data[0] * A.Pool.Data[3] - A.Pool.Data[2] * A.Pool.Data[1];
                Debug.Assert(Math.Abs(det) >= float.Epsilon);
                this.Pool.Data[0] = A.Pool.Data[3] / det;
                this.Pool.Data[1] = -A.Pool.Data[1] / det;
                this.Pool.Data[2] = -A.Pool.Data[2] / det;
                this.Pool.Data[3] = A.Pool.Data[0] / det;
                return;
            }

            // Row operations go on buf so A keeps its values; this starts as the identity and
            // receives the same operations, ending as the inverse.
            var buf = new Matrix(A.Rows, A.Columns);
            buf.Copy(A); // save a copy of A, операции производим с копией
            Identity();
            
            int offset1 = 0, offset2 = 0;
            // offset1 is the flat index of diagonal (k, k) and offset2 is k.
            for (int k1; offset2 < this.Columns; offset1 += this.Columns + 1, offset2++)
            {
                // search the first nonzero ведущий элемент among ведущих candidates
                k1 = offset1;
                int j1 = offset2;
                // Scans down column offset2 for the first entry above float.Epsilon; k1 ends as
                // its flat index and j1 as its row.
                for (; j1 < this.Rows && Math.Abs(buf.Pool.Data[k1]) <= float.Epsilon; j1++)
                    k1 += this.Columns;
                Debug.Assert(j1 != this.Rows);
                // A pivot found lower down is swapped into row offset2, in buf and in this.
                for (int j3 = 0, r1 = k1 - offset2, r2 = offset1 - offset2; j1 != offset2 && j3 < this.Columns; j3++, r1++, r2++)
                {
                    double t = buf.Pool.Data[r1]; buf.Pool.Data[r1] = buf.Pool.Data[r2]; buf.Pool.Data[r2] = t;
                    t = this.Pool.Data[r1]; this.Pool.Data[r1] = this.Pool.Data[r2]; this.Pool.Data[r2] = t;
                }
                k1 = offset1;
                j1 = offset2;

                // k2 is the flat index of (j2, offset2) in each other row j2.
                for (int k2 = offset2, j2 = 0; j2 < this.Rows; k2 += this.Columns, j2++)
                    if (j2 != j1 // если == current then выберется other
                        && Math.Abs(buf.Pool.Data[k1]) > float.Epsilon)
                    {
                        // make unit a ведущий элемент and set zero all other ведущие columns' elements
                        double k = buf.Pool.Data[k2] / buf.Pool.Data[k1];
                        int k3 = k1;
                        int k4 = k2;
                        // The pivot-column entry is set to 0 directly rather than by subtraction,
                        // and the loop below updates only the columns to its right.
                        buf.Pool.Data[k4] = 0;
                        k3++;
                        k4++;
                        for (int j3 = offset2 + 1; j3 < this.Columns; j3++)
                            buf.Pool.Data[k4++] -= (buf.Pool.Data[k3++] * k);
                        // k1 - offset2 and k2 - offset2 are the row starts; the identity side is
                        // updated across all columns.
                        k3 = k1 - offset2;
                        k4 = k2 - offset2;
                        for (int j3 = 0; j3 < this.Columns; j3++)
                            this.Pool.Data[k4++] -= (this.Pool.Data[k3++] * k);
                    }
                // scale this row to make unit a ведущий элемент
                double pivot = buf.Pool.Data[k1];
                int _k3 = k1;
                for (int j3 = offset2; j3 < this.Columns; j3++)
                    buf.Pool.Data[_k3++] /= pivot;
                _k3 = k1 - offset2;
                for (int j3 = 0; j3 < this.Columns; j3++)
                    this.Pool.Data[_k3++] /= pivot;
            }
        }

       /// <summary>
       /// Inverted этого экземпляр.
       /// </summary>
        public Matrix Inverted()
        {
            // The private constructor leaves Rows and Columns 0 and no pool; Inverse allocates and
            // sets the shape.
            Matrix temp = new Matrix();
            temp.Inverse(this);
            return temp;
        }
		
        /// <summary>
        /// Псевдообратная матрица от this matrix.
        /// </summary>
        public Matrix GeneralInverse()
        {
            // The pseudoinverse is built one column at a time: after step i, rows 0..i of A
            // (stored at j * Rows) belong to the first i + 1 columns of this matrix.
            var A = new Matrix(this.Columns, this.Rows);
            var buf = new Matrix(this.Columns, this.Rows);
            var a = new Vector(this.Rows);
            var aT = new Vector(this.Rows);
            var P = new Vector(this.Rows);
            var R = new Matrix(this.Rows, this.Rows);
            R.Identity();
            var RR = new Matrix(this.Rows, this.Rows);
            double m;
            // Entries within 1e-14 of zero are treated as zero.
            double precision = 0.00000000000001;

            for (int i = 0; i < this.Columns; ++i)
            {
                for (int j = 0; j < this.Rows; ++j)
                    a.Pool.Data[j] = this.Pool.Data[j * this.Columns + i];

                if (i == 0)
                {
                    m = 0.0;
                    for (int j = 0; j < this.Rows; ++j)
                        if (Math.Abs(a.Pool.Data[j]) > precision)
                            ++m;

                    // m first counts non-zero entries and is then reused to hold a * a. A zero
                    // column gives a zero row in the pseudoinverse.
                    if (m > 0)
                    {
                        m = a * a;
                        for (int j = 0; j < this.Rows; ++j)
                            A.Pool.Data[j] = a.Pool.Data[j] / m;
                    }
                    else
                        for (int j = 0; j < this.Rows; ++j)
                            A.Pool.Data[j] = 0.0;
                }
                else
                {
                    for (int j = 0; j < this.Rows; ++j)
                        for (int k = 0; k < this.Rows; ++k)
                        {
                            // RR is the first i columns of this matrix times the rows of A built
                            // so far.
                            RR.Pool.Data[k + j * this.Rows] = this.Pool.Data[j * this.Columns] * A.Pool.Data[k];
                            for (int s = 1; s < i; ++s)
                                RR.Pool.Data[k + j * this.Rows] += (this.Pool.Data[s + j * this.Columns] * A.Pool.Data[k + s * this.Rows]);
                        }

                    // aT is the part of column i that RR does not reproduce; R stays the identity
                    // throughout.
                    aT = (R - RR) * a;

                    m = 0.0;
                    for (int j = 0; j < this.Rows; ++j)
                        if (Math.Abs(aT.Pool.Data[j]) > precision)
                            ++m;

                    // A non-zero remainder gives P = aT / (aT * aT); otherwise column i depends on
                    // the earlier ones and the branch below is used.
                    if (m > 0)
                    {
                        m = aT * aT;
                        for (int j = 0; j < this.Rows; ++j)
                            P.Pool.Data[j] = aT.Pool.Data[j] / m;
                    }
                    else
                    {
                        // aT is replaced by the i products of the earlier rows of A with a; i can
                        // exceed Rows in a wide matrix.
                        aT = new Vector(i);
                        for (int j = 0; j < i; ++j)
                        {
                            aT.Pool.Data[j] = 0.0;
                            for (int k = 0; k < this.Rows; ++k)
                                aT.Pool.Data[j] += (A.Pool.Data[k + j * this.Rows] * a.Pool.Data[k]);
                        }

                        // m = 1 + aT·aT, the divisor for P in this branch.
                        m = 1.0;
                        for (int j = 0; j < i; ++j)
                            m += (aT.Pool.Data[j] * aT.Pool.Data[j]);

                        for (int j = 0; j < this.Rows; ++j)
                        {
                            P.Pool.Data[j] = 0.0;
                            for (int k = 0; k < i; ++k)
                                P.Pool.Data[j] += (aT.Pool.Data[k] * A.Pool.Data[j + k * this.Rows]);
                            P.Pool.Data[j] = P.Pool.Data[j] / m;
                        }
                    }

                    // RR is reused as R - (a & P); each earlier row of A is multiplied by it and P
                    // becomes row i.
                    RR = R - (a & P);

                    for (int j = 0; j < i; ++j)
                        for (int k = 0; k < this.Rows; ++k)
                        {
                            buf.Pool.Data[k + j * this.Rows] = 0;
                            for (int s = 0; s < this.Rows; ++s)
                                buf.Pool.Data[k + j * this.Rows] += (A.Pool.Data[s + j * this.Rows] * RR.Pool.Data[k + s * this.Rows]);
                        }

                    for (int j = 0; j < this.Rows; ++j)
                        buf.Pool.Data[j + i * this.Rows] = P.Pool.Data[j];

                    // A takes a cloned copy of buf, so A and buf do not share data on the next
                    // step.
                    A.Copy(buf);
                }
            }
            return A;
        }
        #endregion

        #region Булевы матрицы

        /// <summary>
        /// Transposed этого экземпляр.
        /// </summary>
        public Matrix Transposed()
        {
            // Element (i, t) moves to flat index t * Rows + i, so j starts at i and steps by Rows.
            Matrix result = new Matrix(this.Columns, this.Rows);
            for (int index = 0, i = 0; i < this.Rows; i++)
                for (int j = i, t = 0; t < this.Columns; t++, j += this.Rows)
                    result.Pool.Data[j] = this.Pool.Data[index++];
            return result;
        }
        
        /// <summary>
        /// Initial the specified value.
        /// </summary>
        /// <param name='value'>
        /// Value.
        /// </param>
        public void Initial(double value)
        {
            // A shared or missing pool is replaced before filling.
            if (this.Pool == null || this.Pool.Links > 1)
                Allocate(this.size);
            for (int i = 0; i < this.size; i++)
                this.Pool.Data[i] = value;
        }

        /// <summary>
        /// To the string.
        /// </summary>
        /// <returns>
        /// The string.
        /// </returns>
        /// <param name='format'>
        /// Format.
        /// </param>
        /// <param name='formatProvider'>
        /// Format provider.
        /// </param>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            var text = new StringBuilder();
            text.Append("[");
            // At most the top-left 3 x 3 block is printed, with "..." where rows or columns are
            // cut.
            for (int i = 0; i < this.Rows && i < 3; i++)
            {
                text.Append("[");
                for (int j = 0; j < this.Columns && j < 3; j++)
                    text.Append(string.Format("{0}{1}", this.Pool.Data[i * this.Columns + j].ToString(format, formatProvider), (j < this.Columns - 1 ? "; " : "")));
                if (this.Columns > 3)
                    text.Append("...");
                text.AppendFormat("]{0}", (i < this.Rows - 1 ? " " : ""));
            }
            if (this.Rows > 3)
                text.Append("...");
            text.Append("]");
            return text.ToString();
        }

        /// <summary>
        /// То the string.
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public string ToString(string format)
        {
            return ToString(format, null);
        }

        /// <summary>
        /// То the string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // "F" prints fixed-point; a null provider uses the current culture.
            return ToString("F", null);
        }
        #endregion

        #region Матричные операции

        /// <summary>
        /// Implements the operator +.
        /// </summary>
        /// <returns>
        /// The operator.
        /// </returns>
        /// <param name='A'>
        /// A.
        /// </param>
        /// <param name='B'>
        /// B.
        /// </param>
        public static Matrix operator +(Matrix A, Matrix B)
        {
            Debug.Assert(A.Columns == B.Columns && A.Rows == B.Rows);
            Debug.Assert(A.Pool != null && B.Pool != null);
            // Each operator returns a new matrix and leaves its operands unchanged.
            var temp = new Matrix(A.Rows, A.Columns);
            for (int i = 0; i < A.size; i++)
                temp.Pool.Data[i] = A.Pool.Data[i] + B.Pool.Data[i];
            return temp;
        }

        /// <summary>
        /// Implements the operator -.
        /// </summary>
        /// <returns>
        /// The operator.
        /// </returns>
        /// <param name='A'>
        /// A.
        /// </param>
        /// <param name='B'>
        /// B.
        /// </param>
        public static Matrix operator -(Matrix A, Matrix B)
        {
            Debug.Assert(A.Columns == B.Columns && A.Rows == B.Rows);
            Debug.Assert(A.Pool != null && B.Pool != null);
            var temp = new Matrix(A.Rows, A.Columns);
            for (int i = 0; i < A.size; i++)
                temp.Pool.Data[i] = A.Pool.Data[i] - B.Pool.Data[i];
            return temp;
        }

        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <returns>
        /// The operator.
        /// </returns>
        /// <param name='A'>
        /// A.
        /// </param>
        /// <param name='value'>
        /// Value.
        /// </param>
        public static Matrix operator *(Matrix A, double value)
        {
            Debug.Assert(A.Pool != null);
            var temp = new Matrix(A.Rows, A.Columns);
            for (int i = 0; i < A.size; i++)
                temp.Pool.Data[i] = A.Pool.Data[i] * value;
            return temp;
        }

        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <returns>
        /// The operator.
        /// </returns>
        /// <param name='value'>
        /// Value.
        /// </param>
        /// <param name='A'>
        /// A.
        /// </param>
        public static Matrix operator *(double value, Matrix A)
        {
            return A * value;
        }

        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <returns>
        /// The operator.
        /// </returns>
        /// <param name='A'>
        /// A.
        /// </param>
        /// <param name='b'>
        /// B.
        /// </param>
        public static Vector operator *(Matrix A, Vector b)
        {
            Debug.Assert(A.Pool != null && b.Pool != null);
            Debug.Assert(A.Columns == b.Size);
            var temp = new Vector(A.Rows);
            // i is the flat index of the start of row j.
            for (int i = 0, j = 0; j < A.Rows; i += A.Columns, j++)
            {
                temp.Pool.Data[j] = 0.0;
                for (int k = 0; k < A.Columns; k++)
                    temp.Pool.Data[j] += A.Pool.Data[i + k] * b.Pool.Data[k];
            }
            return temp;
        }

        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <returns>
        /// The operator.
        /// </returns>
        /// <param name='A'>
        /// A.
        /// </param>
        /// <param name='B'>
        /// B.
        /// </param>
        public static Matrix operator *(Matrix A, Matrix B)
        {
            Debug.Assert(A.Columns == B.Rows);
            Matrix temp = new Matrix(A.Rows, B.Columns);
            for (int i = 0, j = 0; j < A.Rows; i += A.Columns, j++)
                for (int t = 0; t < B.Columns; t++)
                {
                    temp.Pool.Data[j * temp.Columns + t] = 0.0;
                    // k walks row j of A while p walks column t of B in steps of B.Columns.
                    for (int k = i, p = t; k < i + A.Columns; k++, p += B.Columns)
                        temp.Pool.Data[j * temp.Columns + t] += A.Pool.Data[k] * B.Pool.Data[p];
                }
            return temp;
        }
		#endregion
	
	#region Свойства

        /// <summary>
        /// Доступ the elements.
        /// </summary>
        /// <value>
        /// The this[int row, int column].
        /// </value>
        /// <param name='row'>
        /// Row.
        /// </param>
        /// <param name='column'>
        /// Column.
        /// </param>
        public double this[int row, int column]
		{
			get
			{
				Debug.Assert(this.Pool != null);
				Debug.Assert(row >= 0 && column >= 0 && row < Rows && column < Columns);
				return this.Pool.Data[row * Columns + column];
			}
			set
			{
				// With no pool, the write is ignored.
				if (this.Pool != null)
				{
					Debug.Assert(row >= 0 && column >= 0 && row < Rows && column < Columns);
					// AllocAndCopy runs on every write, shared or not, so each element write
					// clones the whole array.
					AllocAndCopy();
					this.Pool.Data[row * Columns + column] = value;
				}
			}
		}

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="Brarevan.LinearAlgebra.Matrix"/>.
        /// </summary>
        /// <param name="obj">
        /// A <see cref="object"/> to compare with the current <see cref="Brarevan.LinearAlgebra.Matrix"/>.
        /// </param>
        /// <returns>
        /// true if the specified <see cref="object"/> is equal to the current
        /// <see cref="Brarevan.LinearAlgebra.Matrix"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            Matrix other = obj as Matrix;

            if (this.Columns != other.Columns || Rows != other.Rows)
                return false;

            for (int i = 0; i < this.size; i++)
            {
                // Values are compared exactly, with no tolerance.
                if (this.Pool.Data[i] != other.Pool.Data[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Serves as a hash function for a <see cref="Brarevan.LinearAlgebra.Matrix"/> object.
        /// </summary>
        /// <returns>
        /// A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal matrices print the same string, so equal matrices hash alike; since only a 3 x
            // 3 block is printed, different matrices may collide.
            return ToString().GetHashCode(); 
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <returns>
        /// The operator.
        /// </returns>
        /// <param name='A'>
        /// A.
        /// </param>
        /// <param name='B'>
        /// B.
        /// </param>
        public static bool operator ==(Matrix A, Matrix B)
        {
            // The casts to object keep these null checks from calling this operator again.
            if (((object)A == null) && ((object)B == null))
                return true;

            if ((object)A == null)
                return false;

            // A null B is handled by Equals, which returns false.
            return A.Equals(B);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <returns>
        /// The operator.
        /// </returns>
        /// <param name='A'>
        /// A.
        /// </param>
        /// <param name='B'>
        /// B.
        /// </param>
        public static bool operator !=(Matrix A, Matrix B)
        {
            return !(A == B);
        }
        #endregion
		
    }
}
