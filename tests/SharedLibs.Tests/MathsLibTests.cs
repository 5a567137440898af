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

    [Fact]
    public void DerivativeOfAPolynomialMultipliesEachCoefficientByItsPower()
    {
        // 1 + 2x + 3x² gives 2 + 6x.
        var derivative = Derivative.ofPolynomial(Microsoft.FSharp.Collections.ListModule.OfArray(new[] { 1.0, 2.0, 3.0 }));

        Assert.Equal(new[] { 2.0, 6.0 }, derivative);
    }

    [Fact]
    public void TwoDimensionalFourierTransformOfANonSquareGridTransformsAndInvertsIt()
    {
        var grid = new double[,] { { 1, 2, 3 }, { 4, 5, 6 } };

        var spectrum = FastFourierTransform.realToComplexFFT2(grid);
        // The zero-frequency cell holds the sum, with MathNet's symmetric 1/√N scaling.
        Assert.Equal(21 / System.Math.Sqrt(6), spectrum[0, 0].Real, 9);

        var back = FastFourierTransform.complexToRealIFFT2(FastFourierTransform.complexToComplexIFFT2(spectrum));
        for (int i = 0; i < 2; i++)
            for (int j = 0; j < 3; j++)
                Assert.Equal(grid[i, j], back[i, j], 9);
    }

    [Fact]
    public void NormalisedCorrelationPeaksWhereTheKernelSitsInTheImage()
    {
        var image = new double[4, 4];
        image[1, 2] = 1; image[1, 3] = 2; image[2, 2] = 3; image[2, 3] = 4;
        var kernel = new double[,] { { 1, 2 }, { 3, 4 } };

        var result = ImageProcessing.NormalisedCorrelation2D(image, kernel);

        // 1 + 4 + 9 + 16 at the kernel's place, scaled by 1/√(5·5) for the padded 5x5 grid.
        Assert.Equal(6.0, result[1, 2], 9);
        Assert.Equal(result[1, 2], result.Cast<double>().Max(), 9);
    }

    [Fact]
    public void ProjectionOntoALongVectorKeepsTheLengthAlongIt()
    {
        var projected = new Vector3d(1, 1, 0).Projection(new Vector3d(2, 0, 0));
        Assert.Equal(1.0, projected.X, 9);
        Assert.Equal(0.0, projected.Y, 9);

        var perpendicular = new Vector3d(1, 1, 0).PerpendicularProjection(new Vector3d(0, 2, 0));
        Assert.Equal(1.0, perpendicular.X, 9);
        Assert.Equal(0.0, perpendicular.Y, 9);
    }

    [Fact]
    public void RotationsFromTwoVectorPairsCarryTheSecondVectorTheRightWay()
    {
        // The second vectors' perpendicular parts lie clockwise of each other about the first.
        var quaternion = Quaternion.FromVectors(Vector3d.Xhat, Vector3d.Yhat, Vector3d.Xhat, new Vector3d(0, 0, -1));
        var turned = quaternion.Rotate(Vector3d.Yhat);
        Assert.Equal(0.0, turned.Y, 9);
        Assert.Equal(-1.0, turned.Z, 9);

        // The second vectors are opposite, so only a half turn about the first one fits.
        var matrix = Rotations.rotation(Vector3d.Xhat, Vector3d.Yhat, Vector3d.Xhat, new Vector3d(0, -1, 0));
        var first = matrix * Vector3d.Xhat;
        var second = matrix * Vector3d.Yhat;
        Assert.Equal(1.0, first.X, 9);
        Assert.Equal(-1.0, second.Y, 9);
    }

    [Fact]
    public void RotationsFromTwoVectorPairsApplyTheFirstRotationFirst()
    {
        // Like ArbitraryAxisRotationMatrix, the result acts on a row vector on its left.
        var matrix = Rotations.rotation(Vector3d.Xhat, Vector3d.Yhat, Vector3d.Yhat, Vector3d.Zhat);
        Assert.Equal(1.0, (new[] { 1.0, 0.0, 0.0 } * matrix)[1], 9);
        Assert.Equal(1.0, (new[] { 0.0, 1.0, 0.0 } * matrix)[2], 9);
    }

    [Fact]
    public void IdentityQuaternionGivesTheIdentityRotationMatrix()
    {
        var matrix = RotationRealMatrix.ArbitraryAxisRotationMatrix(new Quaternion(1, 0, 0, 0));

        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
                Assert.Equal(i == j ? 1.0 : 0.0, matrix[i, j], 9);
    }

    [Fact]
    public void JointWeightsEachConditionalByTheMarginalOfItsCondition()
    {
        // Conditional has no public way to set its table, so the test sets the field it reads.
        var conditional = new Conditional<int, int>();
        typeof(Conditional<int, int>).GetField("distributions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(conditional, new Dictionary<int, Distribution<int>>
            {
                [0] = new Distribution<int>(new Dictionary<int, double> { [0] = 0.5, [1] = 0.5 }),
                [1] = new Distribution<int>(new Dictionary<int, double> { [0] = 0.2, [1] = 0.8 }),
            });

        var joint = conditional.Joint(new Distribution<int>(new Dictionary<int, double> { [0] = 0.25, [1] = 0.75 }));

        Assert.Equal(0.125, joint.Probability(Tuple.Create(0, 0)), 9);
        Assert.Equal(0.125, joint.Probability(Tuple.Create(0, 1)), 9);
        Assert.Equal(0.15, joint.Probability(Tuple.Create(1, 0)), 9);
        Assert.Equal(0.6, joint.Probability(Tuple.Create(1, 1)), 9);
    }

    [Fact]
    public void MailBoxRandomHasFilledTheBufferWhenNextBytesReturns()
    {
        var buffer = new byte[1 << 20];
        new MailBoxRandom().NextBytes(buffer);

        Assert.Contains(buffer.Skip(buffer.Length - 64), b => b != 0);
    }
}
