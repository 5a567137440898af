using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial.DataStructures;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.ZEB.TrajFileHandlers
{
	/// <summary>
	/// Moves a text trajectory file (.txt) by a rigid transformation: positions are transformed
	/// and orientations turned by the matrix's rotation; times and other columns stay.
	/// </summary>
	public class TxtFileHandler
	{
		public virtual bool ReadTransformAndWriteTrajectory(string inputFilePath, string outputFilePath, Matrix<double> transformationMatrix, out string errorMessage)
		{
			if (!RevoTrajectoryPoint.CreateFromFile(inputFilePath, out var points, out errorMessage))
				return false;
			foreach (var point in points)
				Transform(point, transformationMatrix);
			return RevoTrajectoryPoint.WriteToFile(outputFilePath, points, out errorMessage);
		}

		protected static void Transform(RevoTrajectoryPoint point, Matrix<double> transformationMatrix)
		{
			var pose = point.HasOrientation
				? new PoseData(point.X, point.Y, point.Z) { QW = point.QW, QX = point.QX, QY = point.QY, QZ = point.QZ }
				: new PoseData(point.X, point.Y, point.Z);
			var transformed = transformationMatrix * pose;
			point.X = transformed.X;
			point.Y = transformed.Y;
			point.Z = transformed.Z;
			if (point.HasOrientation)
			{
				point.QW = transformed.QW.Value;
				point.QX = transformed.QX.Value;
				point.QY = transformed.QY.Value;
				point.QZ = transformed.QZ.Value;
			}
		}
	}

	/// <summary>
	/// The same transformation for .gs-traj trajectory files.
	/// </summary>
	public class GsTrajFileHandler : TxtFileHandler
	{
		public override bool ReadTransformAndWriteTrajectory(string inputFilePath, string outputFilePath, Matrix<double> transformationMatrix, out string errorMessage)
		{
			if (!GSTrajTrajectoryPoint.CreateFromFile(inputFilePath, out var points, out errorMessage))
				return false;
			foreach (var point in points)
				Transform(point, transformationMatrix);
			return GSTrajTrajectoryPoint.WriteToFile(outputFilePath, points, out errorMessage);
		}
	}

	public static class TrajFileHandlerFactory
	{
		/// <summary>
		/// The handler for the trajectory file's format; null when it is neither format.
		/// </summary>
		public static TxtFileHandler CreateTrajFileHandler(string trajectoryFilePath)
		{
			if (GSTrajTrajectoryPoint.IsAValidTrajectoryFile(trajectoryFilePath, out _))
				return new GsTrajFileHandler();
			if (RevoTrajectoryPoint.IsAValidTrajectoryFile(trajectoryFilePath, out _))
				return new TxtFileHandler();
			return null;
		}
	}
}
