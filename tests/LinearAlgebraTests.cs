using Brarevan.LinearAlgebra;
using Xunit;

public class LinearAlgebraTests
{
    static void AssertIdentity(Matrix m)
    {
        for (int i = 0; i < m.Rows; i++)
            for (int j = 0; j < m.Columns; j++)
                Assert.Equal(i == j ? 1 : 0, m[i, j], 9);
    }

    [Fact]
    public void InverseInPlaceAndWithZeroLeadingPivot()
    {
        // In place, as TSChiSquare does with its 2 x 2 matrix.
        var a = new Matrix(2, 2, new double[] { 4, 7, 2, 6 });
        a.Inverse(a);
        AssertIdentity(new Matrix(2, 2, new double[] { 4, 7, 2, 6 }) * a);
        var b = new Matrix(3, 3, new double[] { 0, 1, 2, 1, 0, 3, 4, -3, 8 });
        AssertIdentity(b * b.Inverted());
        // In place on a shared pool: the sharer keeps the matrix.
        var shared = new Matrix(b);
        b.Inverse(b);
        AssertIdentity(shared * b);
    }

    [Fact]
    public void DeterminantWithZeroPivot()
    {
        Assert.Equal(-2, new Matrix(3, 3, new double[] { 0, 1, 2, 1, 0, 3, 4, -3, 8 }).Determinant(), 9);
        Assert.Equal(1, new Matrix(3, 3, new double[] { 1, 2, 3, 2, 4, 7, 1, 1, 1 }).Determinant(), 9);
        // A copy shares its pool until written; triangulating it keeps its values.
        var copy = new Matrix(new Matrix(2, 2, new double[] { 2, 1, 4, 5 }));
        copy.Triangulate();
        Assert.True(copy == new Matrix(2, 2, new double[] { 2, 1, 0, 3 }));
    }

    [Fact]
    public void GeneralInverseOfAWideMatrix()
    {
        // Columns 2 and 3 depend on column 1: the pseudoinverse of [1 2 3] is its transpose / 14.
        var g = new Matrix(1, 3, new double[] { 1, 2, 3 }).GeneralInverse();
        for (int i = 0; i < 3; i++)
            Assert.Equal((i + 1) / 14.0, g[i, 0], 9);
    }

    [Fact]
    public void TransposeAndProducts()
    {
        var c = new Matrix(2, 3, new double[] { 1, 2, 3, 4, 5, 6 });
        Assert.True(c * c.Transposed() == new Matrix(2, 2, new double[] { 14, 32, 32, 77 }));
        Assert.True(c * new Vector(1, 1, 1) == new Vector(6, 15));
        var v = new Vector(1, 2);
        Assert.Equal(13, v * (v + 2 * new Vector(1, 2) - new Vector(0, 1)));
        Assert.True((v & new Vector(3, 4)) == new Matrix(2, 2, new double[] { 3, 4, 6, 8 }));
    }
}
