/*
 * Checks that the PDAL stage objects format their numbers with dot decimals while the current
 * culture is German, which uses a comma. Matrix splits a stage's space-separated matrix text and
 * parses it invariantly so the 4x4 row-major values can be compared; finally restores the culture.
 */
using System.Globalization;
using GarviTor.PDAL;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// The pdal program reads the numbers in 065's stages with dot decimals, whatever the machine's culture.
public class PdalStageObjectsTests
{
    private static double[] Matrix(Newtonsoft.Json.Linq.JObject stage) =>
        ((string)stage["matrix"]).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void Stages_write_dot_decimals_on_a_comma_decimal_machine()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("([1.5,2.5],[-3.25,4])", (string)PdalStageObjects.VerticalCrop2D(1.5, 2.5, -3.25, 4)["bounds"]);
            Assert.Equal("0.05", (string)PdalStageObjects.ConvertToTiff(0.05, "floor.tif")["resolution"]);
            Assert.Equal("0.1", (string)PdalStageObjects.DecimateWithVoxels(0.1)["cell"]);
            // A translation puts its offsets in the last column of each of the first three rows.
            Assert.Equal(new[] { 1, 0, 0, 0.5, 0, 1, 0, -1.5, 0, 0, 1, 2.25, 0, 0, 0, 1 }, Matrix(PdalStageObjects.Translate(0.5, -1.5, 2.25)));

            var x = Matrix(PdalStageObjects.RotateAroundX(0.5));
            Assert.Equal(16, x.Length);
            // Row-major positions 5 and 9 are the entries at row 1 and row 2 of column 1, the
            // cosine and sine of a turn about X.
            Assert.Equal(Math.Cos(0.5), x[5], 12);
            Assert.Equal(Math.Sin(0.5), x[9], 12);
            var y = Matrix(PdalStageObjects.RotateAroundY(0.5));
            Assert.Equal(16, y.Length);
            Assert.Equal(Math.Sin(0.5), y[2], 12);
            var z = Matrix(PdalStageObjects.RotateAroundZ(0.5));
            Assert.Equal(16, z.Length);
            Assert.Equal(Math.Sin(0.5), z[4], 12);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
