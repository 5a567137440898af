using MathsLib;
using Xunit;

namespace SharedLibs.Tests;

public class MathsLibTests
{
    private const double Tolerance = 1e-9;

    [Fact]
    public void QuaternionRotatesAVectorAboutItsAxisAndReportsItsAngleAndAxis()
    {
        var quarterTurn = Quaternion.FromAngleAndAxis(Angle.CreateFromDegrees(90), Vector3d.Zhat);

        var rotated = quarterTurn.Rotate(Vector3d.Xhat);
        Assert.Equal(0.0, rotated.X, 9);
        Assert.Equal(1.0, rotated.Y, 9);
        Assert.Equal(0.0, rotated.Z, 9);

        Assert.Equal(System.Math.PI / 2, quarterTurn.Angle().InRadians, 9);
        Assert.Equal(1.0, quarterTurn.Axis().Z, 9);

        // Half the power is half the turn.
        var eighthTurn = Quaternion.Pow(quarterTurn, 0.5).Rotate(Vector3d.Xhat);
        Assert.Equal(System.Math.Sqrt(0.5), eighthTurn.X, 9);
        Assert.Equal(System.Math.Sqrt(0.5), eighthTurn.Y, 9);
    }

    [Fact]
    public void SingularValueDecompositionRebuildsTheMatrixAndGivesThePseudoinverse()
    {
        var a = new RealMatrix(new double[,] { { 1, 2 }, { 3, 4 }, { 5, 7 } });
        var svd = a.GetSingularValueDecomposition();

        var rebuilt = svd.LeftSingularVectors * svd.SingularValues * svd.RightSingularVectors.Transpose;
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 2; j++)
                Assert.Equal(a[i, j], rebuilt[i, j], 9);

        // A has full column rank, so its pseudoinverse is a left inverse: A⁺A = I.
        var leftInverse = a.Pseudoinverse() * a;
        Assert.Equal(2, leftInverse.Rows);
        Assert.Equal(2, leftInverse.Columns);
        for (int i = 0; i < 2; i++)
            for (int j = 0; j < 2; j++)
                Assert.Equal(i == j ? 1.0 : 0.0, leftInverse[i, j], 9);
    }

    [Fact]
    public void MatrixProductsTransposeAndDeterminantFollowTheAlgebra()
    {
        var a = new RealMatrix(new double[,] { { 2, 0, 1 }, { 1, 3, 0 }, { 0, 1, 4 } });
        Assert.Equal(2 * 12 - 0 + 1 * 1, a.Determinant(), 9);

        var v = a * new Vector3d(1, 1, 1);
        Assert.Equal(new[] { 3.0, 4.0, 5.0 }, new[] { v.X, v.Y, v.Z });

        var translation = TransformationMatrices4dFactory.CreateTranslationMatix(new Vector3d(2, 3, 4));
        var moved = translation * new[] { 1.0, 1.0, 1.0, 1.0 };
        Assert.Equal(new[] { 3.0, 4.0, 5.0, 1.0 }, moved);
        Assert.Equal(new Vector3d(3, 4, 5).X, new Vector3d(1, 1, 1).AffineTransformBy(translation).X, 9);
    }

    [Fact]
    public void MedianOfAnEmptySequenceIsRefusedWithTheLibraryMessage()
    {
        var ex = Assert.Throws<System.InvalidOperationException>(() => MathsLib.Array.median(new double[0]));
        Assert.Equal(LocalisationLib.Mathematics.MEDIAN_OF_EMPTY_SEQUENCE, ex.Message);
        Assert.False(string.IsNullOrEmpty(ex.Message));
    }
}
