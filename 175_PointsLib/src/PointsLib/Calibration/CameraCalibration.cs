/*
 * Projects 3D points into image pixels and copies the colour found there onto each point. A point
 * goes into the camera frame through the transposed image matrix, then through the
 * radial-distortion step, then through a pinhole matrix built from the calibration, and is finally
 * bounds-checked. updateColours wraps this projection in an F# function that recolours one point.
 */
using System.Drawing;

using MathsLib;
using MathsLib.Geometry;
using PointsLib.Rendering;

using Microsoft.FSharp.Core;

namespace PointsLib.Calibration
{
	public static partial class CameraCalibration
    {
		// Implementation of pinhole camera model
		internal static RealMatrix generateCalibrationMatrix(RIEGLVZ4000CameraCalibration calib)
        {
			// Scales sit on the diagonal and the principal point at the image centre, so
			// ColumnCount 4000 and RowCount 3000 give (2000, 1500).
			var calArray = new double[,] {
				{calib.HorizontalScale,0,calib.ColumnCount/2},
				{0,calib.VerticalScale,calib.RowCount/2},
				{0,0,1}
			};
			return new RealMatrix(ref calArray);
		}
        public static PixelCoordinate transformToPixelCoordinates<a>(a coord, RealMatrix imageMatrix, RIEGLVZ4000CameraCalibration calibration)
            where a : I3DCoordinate
        {
			var cameraCoord = coord.AsVector3d().AffineTransformBy(imageMatrix.Transpose);
            var undistortedCoord = reformulateForRadialDistortion(cameraCoord, calibration);
            var calibrationMatrix = generateCalibrationMatrix(calibration);
			var localCoordinates = calibrationMatrix*undistortedCoord;
			// The bounds are strict, so 0, ColumnCount and RowCount are all rejected; accepted
			// values are truncated, so X of 12.7 becomes column 12.
			if (localCoordinates.X > 0 && localCoordinates.X < calibration.ColumnCount && localCoordinates.Y > 0 && localCoordinates.Y < calibration.RowCount)
				return PixelCoordinate.NewValid(new ValidPixelCoordinate((int)localCoordinates.X,(int)localCoordinates.Y));
			else
				return PixelCoordinate.OutOfBounds;
		}

        public static FSharpFunc<a, Unit> updateColours<a>(RealMatrix imageMatrix, RIEGLVZ4000CameraCalibration calibration, Bitmap image)
            where a : IColourable3DPoint
        {
            return FuncConvert.FromAction<a>(pt => {
					var pixel_coordinates = transformToPixelCoordinates(pt, imageMatrix, calibration);
                    // A point that lands outside the image keeps its current colour.
                    if (pixel_coordinates.IsOutOfBounds) return;
                    else {
					var pc = ((PixelCoordinate.Valid)pixel_coordinates).item;
					Color pixel_colour = image.GetPixel(pc.Column, pc.Row);
					pt.Red = pixel_colour.R;
					pt.Green = pixel_colour.G;
					pt.Blue = pixel_colour.B;
                    return;
			 }});
		}
	}
}
