/*
 * Tests the adjust-to-control processor and the parsing of its launcher options. The survey tests
 * build a trajectory that walks through five stops and a control point file holding those same
 * stops moved by Scans.KnownTransform, so a correct rigid adjustment must map the trajectory onto
 * the survey. The rigid test copies the built rigid program next to a fresh working folder and
 * changes the process's current directory; Dispose puts that directory back before deleting the
 * temporary folder. The processor steps are called in a fixed order: resource check, survey file,
 * rigid adjustment, then the viewer and dashboard files, which read the error file that the
 * adjustment writes.
 */
using GarviTor.DataFiles.Files;
using GarviTor.Hardware.Mounts;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Types;
using Xunit;
using static GarviTor.Tools.AdjustToControl.Common.A2CUtilities;

namespace GarviTor.Registration.Tests
{
	public sealed class AdjustToControlTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own temporary folder
		/// and no files are shared between tests.
		/// </summary>
		private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-a2c-").FullName;
		/// <summary>
		/// Captured at construction so that Dispose can restore the current directory that
		/// WorkBesideRigidProgram changes; otherwise later tests in the same process would run
		/// inside a deleted folder.
		/// </summary>
		private readonly string m_WorkingFolder = Environment.CurrentDirectory;

		public void Dispose()
		{
			// This is reset before the delete because the folder being removed may contain the
			// current working directory.
			Environment.CurrentDirectory = m_WorkingFolder;
			Directory.Delete(m_Folder, true);
		}

		/// <summary>
		/// The five stops are not collinear and span about 17 m by 22 m, so a fitted rotation and
		/// shift are fully determined by them.
		/// </summary>
		private static readonly GeoXYZDataPoint[] s_Stops =
		{
			new GeoXYZDataPoint(0, 0, 1), new GeoXYZDataPoint(12, 1, 1.5), new GeoXYZDataPoint(14, 15, 0.5),
			new GeoXYZDataPoint(-3, 9, 2), new GeoXYZDataPoint(5, 22, 1),
		};

		/// <summary>
		/// The rigid adjustment program stand-in, where 068 looks for it: in the parent of the
		/// working folder.
		/// </summary>
		private void WorkBesideRigidProgram()
		{
			// The trailing separator is trimmed so that Name is the last folder of the output path
			// and Parent.Name the one above it, i.e. the framework and configuration folders.
			var testBin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
			// Five parent steps lead from tests/<project>/bin/<configuration>/<framework> to the
			// folder holding tests, and the same configuration and framework folders are then used
			// under stubs/controlpoint_rigid/bin, so both projects must be built with matching
			// settings.
			var stubBin = Path.Combine(testBin.FullName, "..", "..", "..", "..", "..", "stubs", "controlpoint_rigid", "bin", testBin.Parent.Name, testBin.Name);
			foreach (var file in Directory.GetFiles(stubBin))
				File.Copy(file, Path.Combine(m_Folder, Path.GetFileName(file)));
			// The files were copied flat into m_Folder, and work is its child, so the copied
			// program ends up in the parent of the new current directory.
			Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(m_Folder, "work")).FullName;
		}

		/// <summary>
		/// A walk through the stops as the trajectory, and the stops moved by the known transform as
		/// the surveyed control points.
		/// </summary>
		private (string trajectory, string controlPointsPath, List<ControlPoint> controlPoints) WriteScanAndSurvey()
		{
			// The transform turns 30 degrees about Z and shifts by (100, 200, 5); e.g. the stop
			// (12, 1, 1.5) maps to about (109.892, 206.866, 6.5).
			var known = Scans.KnownTransform();
			// With 20 s at each stop the walk lasts 5 + 5×20 + 4×10 + 5 = 150 s, which is 15000
			// samples at 0.01 s.
			var trajectory = Scans.WriteTrajectory(Path.Combine(m_Folder, "traj.txt"), Scans.Walk(s_Stops, 20));
			var controlPointsPath = Path.Combine(m_Folder, "survey.gs-control");
			// Points are named GCP1 to GCP5 in stop order, and the names are compared against the
			// error file later.
			var controlPoints = s_Stops.Select((p, i) => new ControlPoint($"GCP{i + 1}", known * p)).ToList();
			Assert.True(new ControlPointFile(controlPointsPath)
				{ FileContents = new ControlPointFileContents(ControlPointFileContents.DefaultColumnHeadings, controlPoints) }.Write(out var error), error);
			return (trajectory, controlPointsPath, controlPoints);
		}

		[Fact]
		public void RigidAdjustmentMovesTheStopsOntoTheSurveyedControlPoints()
		{
			// This must come before the resource check, because it sets the current directory the
			// processor searches from.
			WorkBesideRigidProgram();
			var known = Scans.KnownTransform();
			var (trajectory, controlPointsPath, controlPoints) = WriteScanAndSurvey();
			var outputFolder = Path.Combine(m_Folder, "out");
			var mount = new MountDetails { ScannerType = ScannerType.Horizon };

			// As the rigid tool (038) runs it: survey file, then rigid adjustment, then the viewer files.
			var processor = new AdjustToControlProcessor(trajectory, controlPointsPath, null, null, mount, null, null, null, null, true, null, null,
				Path.Combine(outputFolder, "survey.txt"), null, default, null);
			Assert.True(processor.CheckForRigidA2CResources(out var error), error);
			Assert.True(processor.ProduceSurveyFile(out error), error);
			// errorFile is produced here, and both the viewer step and the checks below depend on
			// it.
			Assert.True(processor.RunRigidAdjustToControl(outputFolder, out var errorFile, out error), error);
			Assert.True(processor.WriteViewerAndDashboardFiles(errorFile, outputFolder, "site", A2CMethod.Rigid, out error), error);

			var errors = new SurveyErrorFile(errorFile);
			Assert.True(errors.ReadSurveyErrorFile(out error), error);
			// Every control point must appear in the error file, compared as sorted name lists so
			// that order does not matter.
			Assert.Equal(controlPoints.Select(x => x.Name).OrderBy(x => x), errors.SurveyErrorPoints.Select(x => x.Name).OrderBy(x => x));
			Assert.All(errors.SurveyErrorPoints, x => Assert.True(x.ErrorNorm < 0.01, $"{x.Name} is {x.ErrorNorm} m off."));

			Assert.True(RevoTrajectoryPoint.CreateFromFile(Path.Combine(outputFolder, "aligned_traj.txt"), out var aligned, out error), error);
			Assert.True(RevoTrajectoryPoint.CreateFromFile(trajectory, out var original, out error), error);
			// Stepping by 501 through 15000 samples checks 30 of them (indices 0 to 14529), and
			// pairs them by index, so the aligned file must keep the original sample count and
			// order.
			for (int i = 0; i < original.Length; i += 501)
				Assert.True((known * original[i].Position).DistanceFrom(aligned[i].Position) < 0.01);
		}

		[Fact]
		public void SurveyFileIsWrittenWhenTheExpectedControlPointsAreAllMatchedAndAMaximumSeparationIsGiven()
		{
			// This test doesn't call WorkBesideRigidProgram, because only the survey file is
			// produced and no rigid adjustment is run.
			var (trajectory, controlPointsPath, _) = WriteScanAndSurvey();
			var surveyFile = Path.Combine(m_Folder, "out", "survey.txt");
			var mount = new MountDetails { ScannerType = ScannerType.Horizon };

			// All five expected control points are matched, with a final separation limit of half a metre.
			var processor = new AdjustToControlProcessor(trajectory, controlPointsPath, null, null, mount, null, null, null, 5, true, 0.5, null,
				surveyFile, null, default, null);
			// The out folder is not created beforehand, so a passing test shows ProduceSurveyFile
			// writes the file into a new folder.
			Assert.True(processor.ProduceSurveyFile(out var error), error);
			Assert.True(File.Exists(surveyFile));
		}

		[Fact]
		public void LauncherReferenceOffsetsWithDotDecimalsAreReadAsWrittenOnADotGroupingMachine()
		{
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			// de-DE uses a comma for decimals and a dot for grouping, so a culture-dependent parse
			// would read "1.5" wrongly.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				var options = new GarviTor.Tools.AdjustToControl.Common.FileHandling.A2CLauncherOptions { RefOffset = "monopod:1.5" };
				Assert.True(GarviTor.Tools.AdjustToControl.Common.FileHandling.A2CLauncherOptions.Validate(options, out var error), error);
				Assert.Equal(MountType.Monopod, options.MountType);
				Assert.Equal(1.5, options.MonopodHeight);
				// The custom form takes three colon-separated offsets, and the exponent form
				// "3e-1" must be read as 0.3.
				options = new GarviTor.Tools.AdjustToControl.Common.FileHandling.A2CLauncherOptions { RefOffset = "custom:0.1:-0.2:3e-1" };
				Assert.True(GarviTor.Tools.AdjustToControl.Common.FileHandling.A2CLauncherOptions.Validate(options, out error), error);
				Assert.Equal((MountType.Custom, 0.1, -0.2, 0.3), (options.MountType, options.ScannerCustomXOffset, options.ScannerCustomYOffset, options.ScannerCustomZOffset));
			}
			finally
			{
				// Restored in finally so that a failing assert can't leave the German culture set
				// for other tests on this thread.
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
