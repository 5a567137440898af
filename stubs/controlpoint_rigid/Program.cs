// Stand-in for the maker's rigid adjust-to-control program (controlpoint_rigid.exe), which the
// adjust-to-control processor (068) starts:
//   --traj T --survey S [--pointcloud P] --output O   fits the trajectory to the survey's targets
//       with one rigid transform (least squares, no scale) and writes aligned_<T> (and
//       aligned_<P>) and survey_err.txt to O;
//   --traj T --survey S --output O --errors           only writes survey_err.txt for T as it is.
// The survey file lines read "name: N<tab>target: x,y,z[<tab>position: x,y,z]<tab>time: t"; the
// position is the scanner's offset from the trajectory, in the trajectory's frame.
using System.Globalization;
using System.Numerics;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using MathNet.Numerics.LinearAlgebra;

namespace ControlPointRigid
{
	internal static class Program
	{
		private record Pose(double Time, double[] Values);

		private record SurveyPoint(string Name, double Time, GeoXYZDataPoint Target, GeoXYZDataPoint Offset);

		private static int Main(string[] args)
		{
			try
			{
				var options = ParseArguments(args);
				if (!options.TryGetValue("--traj", out var trajectoryPath) || !options.TryGetValue("--survey", out var surveyPath) || !options.TryGetValue("--output", out var outputFolder))
				{
					Console.Error.WriteLine("Usage: controlpoint_rigid --traj T --survey S [--pointcloud P] --output O [--errors]");
					return 2;
				}
				var trajectory = ReadTrajectory(trajectoryPath, out var header);
				var survey = ReadSurvey(surveyPath);
				if (survey.Count == 0)
				{
					Console.Error.WriteLine("No control points in the survey file.");
					return 1;
				}
				var actual = survey.Select(p => ScannerPosition(trajectory, p)).ToList();
				Directory.CreateDirectory(outputFolder);

				var transform = Matrix<double>.Build.DenseIdentity(4);
				if (!options.ContainsKey("--errors"))
				{
					if (survey.Count < 3)
					{
						Console.Error.WriteLine("At least three control points are needed for a rigid fit.");
						return 1;
					}
					transform = RigidFit(actual, survey.Select(p => p.Target).ToList());
					Console.WriteLine("Rigid transform:");
					for (int r = 0; r < 4; r++)
						Console.WriteLine(string.Join(" ", Enumerable.Range(0, 4).Select(c => transform[r, c].ToString("F6", CultureInfo.InvariantCulture))));
					WriteTrajectory(Path.Combine(outputFolder, "aligned_" + Path.GetFileName(trajectoryPath)), header, trajectory, transform);
					if (options.TryGetValue("--pointcloud", out var cloudPath) &&
						!LASZFileReadWrite.ReadTransformAndWritePointsToLASZFile(cloudPath, Path.Combine(outputFolder, "aligned_" + Path.GetFileName(cloudPath)), transform, out var error))
					{
						Console.Error.WriteLine(error);
						return 1;
					}
				}
				WriteErrors(Path.Combine(outputFolder, "survey_err.txt"), survey, actual.Select(p => transform * p).ToList());
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}

		private static Dictionary<string, string> ParseArguments(string[] args)
		{
			var options = new Dictionary<string, string>();
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--errors")
					options[args[i]] = "";
				else if (args[i].StartsWith("--") && i + 1 < args.Length)
					options[args[i]] = args[++i];
			}
			return options;
		}

		/// <summary>
		/// Time-ordered poses "time x y z [qw qx qy qz ...]"; comment lines are kept as the header.
		/// </summary>
		private static List<Pose> ReadTrajectory(string path, out List<string> header)
		{
			header = new List<string>();
			var poses = new List<Pose>();
			foreach (var line in File.ReadLines(path))
			{
				var values = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
				if (values.Length >= 4 && double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
					poses.Add(new Pose(double.Parse(values[0], CultureInfo.InvariantCulture), values.Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()));
				else if (poses.Count == 0)
					header.Add(line);
			}
			if (poses.Count == 0)
				throw new InvalidDataException($"No trajectory points in {path}.");
			return poses.OrderBy(p => p.Time).ToList();
		}

		private static List<SurveyPoint> ReadSurvey(string path)
		{
			var points = new List<SurveyPoint>();
			foreach (var line in File.ReadLines(path))
			{
				var fields = line.Split('\t').Select(f => f.Split(new[] { ':' }, 2)).Where(f => f.Length == 2)
					.ToDictionary(f => f[0].Trim(), f => f[1].Trim());
				if (!fields.TryGetValue("name", out var name) || !fields.TryGetValue("target", out var target) || !fields.TryGetValue("time", out var time))
					continue;
				points.Add(new SurveyPoint(name, double.Parse(time, CultureInfo.InvariantCulture), ParsePoint(target),
					fields.TryGetValue("position", out var offset) ? ParsePoint(offset) : new GeoXYZDataPoint()));
			}
			return points;
		}

		private static GeoXYZDataPoint ParsePoint(string text)
		{
			var v = text.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
			return new GeoXYZDataPoint(v[0], v[1], v[2]);
		}

		/// <summary>
		/// The trajectory position at the survey time (linear between samples), moved by the
		/// offset turned by the orientation of the nearest sample.
		/// </summary>
		private static GeoXYZDataPoint ScannerPosition(List<Pose> trajectory, SurveyPoint point)
		{
			int after = trajectory.FindIndex(p => p.Time >= point.Time);
			if (after < 0 || (after == 0 && trajectory[0].Time > point.Time))
				throw new InvalidDataException($"Control point {point.Name} (time {point.Time}) is outside the trajectory.");
			var a = trajectory[Math.Max(0, after - 1)];
			var b = trajectory[after];
			double f = b.Time > a.Time ? (point.Time - a.Time) / (b.Time - a.Time) : 1;
			var position = new GeoXYZDataPoint(a.Values[1] + f * (b.Values[1] - a.Values[1]), a.Values[2] + f * (b.Values[2] - a.Values[2]), a.Values[3] + f * (b.Values[3] - a.Values[3]));
			var nearest = f < 0.5 ? a : b;
			var rotation = Orientation(nearest);
			var offset = Vector3.Transform(new Vector3((float)point.Offset.X, (float)point.Offset.Y, (float)point.Offset.Z), rotation);
			return new GeoXYZDataPoint(position.X + offset.X, position.Y + offset.Y, position.Z + offset.Z);
		}

		private static Quaternion Orientation(Pose pose) => pose.Values.Length >= 8
			? Quaternion.Normalize(new Quaternion((float)pose.Values[5], (float)pose.Values[6], (float)pose.Values[7], (float)pose.Values[4]))
			: Quaternion.Identity;

		/// <summary>
		/// The rotation and translation taking the actual points onto the targets with the least
		/// squared distance (Kabsch).
		/// </summary>
		private static Matrix<double> RigidFit(List<GeoXYZDataPoint> actual, List<GeoXYZDataPoint> targets)
		{
			var from = Matrix<double>.Build.DenseOfRowArrays(actual.Select(p => new[] { p.X, p.Y, p.Z }));
			var to = Matrix<double>.Build.DenseOfRowArrays(targets.Select(p => new[] { p.X, p.Y, p.Z }));
			var fromCentre = from.ColumnSums() / from.RowCount;
			var toCentre = to.ColumnSums() / to.RowCount;
			var covariance = (from - Matrix<double>.Build.DenseOfRowVectors(Enumerable.Repeat(fromCentre, from.RowCount))).Transpose()
				* (to - Matrix<double>.Build.DenseOfRowVectors(Enumerable.Repeat(toCentre, to.RowCount)));
			var svd = covariance.Svd();
			var correction = Matrix<double>.Build.DenseIdentity(3);
			correction[2, 2] = Math.Sign((svd.VT.Transpose() * svd.U.Transpose()).Determinant());
			var rotation = svd.VT.Transpose() * correction * svd.U.Transpose();
			var translation = toCentre - rotation * fromCentre;
			var transform = Matrix<double>.Build.DenseIdentity(4);
			transform.SetSubMatrix(0, 0, rotation);
			transform.SetSubMatrix(0, 3, translation.ToColumnMatrix());
			return transform;
		}

		/// <summary>
		/// The trajectory with its positions moved and its orientations turned by the transform;
		/// other columns stay.
		/// </summary>
		private static void WriteTrajectory(string path, List<string> header, List<Pose> trajectory, Matrix<double> transform)
		{
			var turn = Quaternion.CreateFromRotationMatrix(new Matrix4x4(
				(float)transform[0, 0], (float)transform[1, 0], (float)transform[2, 0], 0,
				(float)transform[0, 1], (float)transform[1, 1], (float)transform[2, 1], 0,
				(float)transform[0, 2], (float)transform[1, 2], (float)transform[2, 2], 0,
				0, 0, 0, 1));
			var lines = new List<string>(header);
			foreach (var pose in trajectory)
			{
				var values = (double[])pose.Values.Clone();
				var moved = transform * new GeoXYZDataPoint(values[1], values[2], values[3]);
				values[1] = moved.X; values[2] = moved.Y; values[3] = moved.Z;
				if (values.Length >= 8)
				{
					var q = Quaternion.Normalize(turn * Orientation(pose));
					values[4] = q.W; values[5] = q.X; values[6] = q.Y; values[7] = q.Z;
				}
				lines.Add(string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
			}
			File.WriteAllLines(path, lines);
		}

		/// <summary>
		/// Tab-separated: name, trajectory time, target, actual (moved), error norm and the error
		/// on each axis.
		/// </summary>
		private static void WriteErrors(string path, List<SurveyPoint> survey, List<GeoXYZDataPoint> actual)
		{
			var lines = new List<string> { string.Join("\t", "%name", "traj time", "target x", "target y", "target z", "actual x", "actual y", "actual z", "error norm", "error x", "error y", "error z") };
			for (int i = 0; i < survey.Count; i++)
			{
				var t = survey[i].Target;
				var a = actual[i];
				var values = new[] { survey[i].Time, t.X, t.Y, t.Z, a.X, a.Y, a.Z, t.DistanceFrom(a), Math.Abs(t.X - a.X), Math.Abs(t.Y - a.Y), Math.Abs(t.Z - a.Z) };
				lines.Add(survey[i].Name + "\t" + string.Join("\t", values.Select(v => v.ToString("F3", CultureInfo.InvariantCulture))));
			}
			File.WriteAllLines(path, lines);
		}
	}
}
