using GarviTor.General.Logging;
using GarviTor.Maths.Statistics;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZFiles;
using GarviTor.Spatial.PointClouds;
using GarviTor.Spatial.Rasters;
using GarviTor.Spatial.Transformations;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Units;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using GarviTor.General.Extensions;
using EnumerableEx = System.Linq.Enumerable;
namespace GarviTor.Tools.Flash.Common.Flash
{
	/// <summary>
	/// Processes an Velnonor Freestyle point cloud file and performs the Flash algorithm.
	/// Flash produces some additional data that can be output as raster images that represent the data, where rows correspond to altitude and columns azimuth. 
	/// Each value seen in these rasters is 1cm * 1 cm and is named a cell.
	/// The raster data includes : <br />
	/// 1 - The input data mapped to the rasters.<br />
	/// 2 - The data after the resampling stage - cells that are populated now have 66% of cells surrounding them populated <br />
	/// 3 - The data after the interpolation stage - empty cells may be populated with a value calculated from surround cells <br  />
	/// (if the laser with travel far beyond the empty cell and hit something else surrounding it). <br />
	/// 4 - The data after the edge filtering stage which removes any cell that has very different neighbours - this flags them as an edge.    
	/// The point of view of the scanner can be optionally moved at the start of processing. This is because Velnonor scan points are normally 
	/// recorded from when the scanner is at position X, Y, Z, when the scan is set off. As such the scanner is generally the point of view to run flash on. 
	/// However its possible to move within that scan, so that it is possible to run flash a number of times at positions along the path taken during the scan. 
	/// Moving the point of view is done before the flash process is kicked off. 
	/// </summary>
	public class VelnonorFlash<T> where T : ILasPointReader, ILasPointReaderPointArrays, ILasPointReaderIntensity,
		ILasPointReaderGPSTimeArray
	{
		private readonly T m_StaticScan;

		private readonly T m_FullMobilePointCloud;

		//Static indices associates points to be flashed to their postion within raster data 
		//(so the local x,y.z array of some element 5 will have some associated index i that corresponds to that elements map position within raster data.
		//A point idex can be extracted from the raster data by using m_StaticIndices[i]
		private int[] m_StaticIndices;

		private int m_CountOfStaticIndices;

		private int[] m_FullPointCloudIndicesToUse;

		private int m_CountOfFullIndices;

		private GarviTor.General.Logging.Logger m_Logger;

		/// <summary>
		/// Whether Flash should perform Edge Filtering.
		/// </summary>
		public bool UseEdgeFiltering { get; set; } = true;

		/// <summary>
		/// The processing output width in cm. Used to determine the height raster.
		/// </summary>
		public int WidthResolution { get; set; } = 6928;

		/// <summary>
		/// Whether to output the Flashed data as rasters showing the result of resampling, interpolation and edge filtering stages.
		/// </summary>
		public bool OutputRasters { get; set; } = false;

		/// <summary>
		/// Whether to output the raster as point clouds so its possible to see what is happening as the stages are going on.
		/// </summary>
		public bool OutputDebugPointClouds { get; set; } = false;

		/// <summary>
		/// When set, receives the results of each processing stage together with the name of the stage.
		/// </summary>
		public Action<FlashResults, string> DebugStageResults { get; set; }

		/// <summary>
		/// The flash data is filtered based on these extents.
		/// </summary>
		public OneDRange Range { get; set; } = new OneDRange { Minimum = 0, Maximum = 120 };

		/// <summary>
		/// If the elevation between two neighbouring cells is above this value (in radians) it is considered and edge and is not populated.
		/// </summary>
		public double InterpolationEdgeThreshold { get; set; } = 0.05;

		/// <summary>
		/// If the elevation between two neighbouring cells is above this value (in radians) it is considered and edge and is not populated.
		/// </summary>
		public double ResamplingEdgeThreshold { get; set; } = 0.05;

		/// <summary>
		/// Determines the size of the window used when performing the resampling stage (6 x 6).
		/// </summary>
		public int ResamplingWindowSize { get; set; } = 6;

		/// <summary>
		/// Flashed output will leave in visible lines between beams - this option fills them, using a pseudo planar model (just the equation y = a + bx + cy) .
		/// </summary>
		public bool UseGapFilling { get; set; } = true;

		/// <summary>
		/// Whether interpolation of gap filling areas uses a planar model for accuracy or just one surrounding value - this planar choice is very slow but gives better results.
		/// </summary>
		public bool UsePlanarInterpolation { get; set; }

		/// <summary>
		/// If the rms created by fitting the planar model doesn't produce a rms below this no plane will be assigned to the data.
		/// </summary>
		public double PlanarRMSToleranceForInterpolation { get; set; } = 1E-2;

		/// <summary>
		/// The maximum size of the window used during gap filling.
		/// </summary>
		public int MaxInterpolationWindowSize { get; set; } = 3;

		/// <summary>
		/// Flashes the static scan on its own. No full cloud is set, so resampling takes the plain
		/// path rather than the template path.
		/// </summary>
		public VelnonorFlash(T staticScan, FlashProcessorSettings flashProcessorSettings, Logger logger)
		{
			m_StaticScan = staticScan;
			// Every point starts as a candidate. Each run compacts a copy of this array, so the
			// full list is kept for the next point of view.
			m_StaticIndices = EnumerableEx.Range(0, m_StaticScan.Count).ToArray();
			m_CountOfStaticIndices = m_StaticScan.Count;
			m_Logger = logger;

			SetPropertiesFromFlashSettings(flashProcessorSettings);
		}

		/// <summary>
		/// This constructor lets you choose to flash the entire dataset - normally the opposite of the previously defined constructor
		/// which normally is used to determine how similar the static lidar data is to the reference full point cloud file.
		/// </summary>
		/// <param name="staticScan"></param>
		/// <param name="fullMobilePointCloud"></param>
		/// <param name="flashProcessorSettings"></param>
		/// <param name="logger"></param>
		public VelnonorFlash(T staticScan, T fullMobilePointCloud, FlashProcessorSettings flashProcessorSettings, Logger logger) : this(staticScan, flashProcessorSettings, logger)
		{
			m_FullMobilePointCloud = fullMobilePointCloud;
			m_FullPointCloudIndicesToUse = EnumerableEx.Range(0, fullMobilePointCloud.Count).ToArray();
			m_CountOfFullIndices = m_FullMobilePointCloud.Count;
		}

		/// <summary>
		/// Runs with no static scan, so Run falls back to the full cloud. Both index arrays are
		/// used as given and must index into fullMobilePointCloud. Only the first count entries of
		/// each array are read.
		/// </summary>
		public VelnonorFlash(T fullMobilePointCloud, int[] staticIndices, int countOfStaticIndices, int[] fullPointCloudIndicesToUse, int countOfFullIndices, FlashProcessorSettings flashProcessorSettings, Logger logger)
		{
			m_FullMobilePointCloud = fullMobilePointCloud;
			m_StaticIndices = staticIndices;
			m_CountOfStaticIndices = countOfStaticIndices;
			m_FullPointCloudIndicesToUse = fullPointCloudIndicesToUse;
			m_CountOfFullIndices = countOfFullIndices;
			m_Logger = logger;

			SetPropertiesFromFlashSettings(flashProcessorSettings);
		}

		private Matrix<double> m_PointOfViewPosition = null;
		/// <summary>
		/// Allows stop a number of different points of view.
		/// </summary>
		/// <param name="scannerPosition"></param>
		public void SetPointOfView(Vector<double> scannerPosition)
		{
			// Only the first three components are used. The resulting matrix is inverted before
			// points are projected, so the scene is viewed from this position.
			m_PointOfViewPosition = Transformations.CreateTransformationMatrix(scannerPosition[0], scannerPosition[1], scannerPosition[2]);
		}

		/// <summary>
		/// Uses a transformation as the point of view. After applying the transform its assume that the scanner is now at X 0, Y 0, Z o.
		/// The rest of the scene is then rotated and translated to match this.
		/// </summary>
		/// <param name="pose">The transformation expected</param>
		public void SetPointOfView(PoseData pose)
		{
			m_PointOfViewPosition = Transformations.CreateTransformationMatrix(pose);
		}
		/// <summary>
		/// Runs the Flash Processor - sets results from the process.
		/// </summary>
		/// <param name="flashResults"></param>
		public void Run(out FlashResults flashResults)
		{
			m_Logger.Info("Running Flash...");
			DateTime start = DateTime.Now;

			// The static scan takes priority. The full cloud is flashed only when this instance
			// was built without a static scan.
			Run(m_StaticScan ?? m_FullMobilePointCloud, out flashResults);
			m_Logger.Info($"Flash complete. {start.FormatProcessingTime("Elapsed time")}");
		}

		/// <summary>
		/// Runs the Flash Processor - sets results from the process.
		/// </summary>
		/// <param name="staticScan">The points to flash.</param>
		/// <param name="flashResults">The results of the processing.</param>
		private void Run(T staticScan, out FlashResults flashResults)
		{
			PerformResampling(staticScan, out var rasterProperties, out var flashedData);
			PerformInterpolation(rasterProperties, ref flashedData);

			if (UseEdgeFiltering)
			{
				PerformEdgeFiltering(rasterProperties, ref flashedData);
			}
			flashResults = new FlashResults(flashedData, rasterProperties, m_PointOfViewPosition, null);
			m_Logger.Trace($"Flash populated a total of {flashedData.PopulatedCount:n0} cells");
		}

		private void SetPropertiesFromFlashSettings(FlashProcessorSettings flashProcessorSettings)
		{
			UseEdgeFiltering = flashProcessorSettings.UseEdgeFiltering;
			WidthResolution = flashProcessorSettings.WidthResolution;
			OutputRasters = flashProcessorSettings.OutputDebugRasters;
			OutputDebugPointClouds = flashProcessorSettings.OutputDebugPointClouds;
			InterpolationEdgeThreshold = flashProcessorSettings.InterpolationEdgeThreshold;
			ResamplingEdgeThreshold = flashProcessorSettings.ResamplingEdgeThreshold;

			// The point of view is left as it is when the settings give no position, so an earlier
			// SetPointOfView call still holds.
			if (flashProcessorSettings.ScannerPosition != null)
			{
				SetPointOfView(flashProcessorSettings.ScannerPosition);
			}

			ResamplingWindowSize = flashProcessorSettings.ResamplingWindowSize;
			UseGapFilling = flashProcessorSettings.UseGapFilling;
			UsePlanarInterpolation = flashProcessorSettings.UsePlanarInterpolation;
			PlanarRMSToleranceForInterpolation = flashProcessorSettings.PlanarRMSToleranceForInterpolation;
			MaxInterpolationWindowSize = flashProcessorSettings.MaxInterpolationWindowSize;
		}

		private void PerformResampling(T staticScan, out PanoramicRasterProperties rasterProperties,
			out FlashedData flashedData)
		{
			m_Logger.Trace("Performing resampling...");
			// The width comes from WidthResolution and the height is derived from it by
			// PanoramicRasterProperties. FlashedData must be sized from that same object so cell
			// indices agree.
			rasterProperties = new PanoramicRasterProperties(WidthResolution, false, true);
			flashedData = new FlashedData(rasterProperties.Height, rasterProperties.Width);
			EquirectangularResampling equirectangularResampling = new EquirectangularResampling(rasterProperties, flashedData)
			{
				EdgeDetectionRangeThreshold = ResamplingEdgeThreshold,
				MaxWindowSize = ResamplingWindowSize
			};
			// A copy of the static index list is filtered to in-range points, so each Run starts
			// from the full list for the current point of view.
			int[] staticIndices = (int[])m_StaticIndices.Clone();
			int countOfStaticIndices = m_CountOfStaticIndices;
			var staticStandardRaster = CalculateDepthMap(staticScan, rasterProperties, ref staticIndices, ref countOfStaticIndices, out var staticSphericalData);

			// The list stays null unless a debug callback is set. A null list makes FlashResults
			// fall back to every persisted populated cell.
			List<(int height, int width)> populatedCells = null;
			if (DebugStageResults != null)
			{
				populatedCells = new List<(int height, int width)>();
			}

			// Template mode is chosen by the presence of a full-cloud index list, not by which
			// constructor was used directly.
			if (m_FullPointCloudIndicesToUse != null)
			{
				//Full datasets are always done in full scans so build raster for that known as the template.
				int[] fullIndices = (int[])m_FullPointCloudIndicesToUse.Clone();
				int countOfFullIndices = m_CountOfFullIndices;
				var fullStandardRaster = CalculateDepthMap(m_FullMobilePointCloud, rasterProperties, ref fullIndices, ref countOfFullIndices, out var fullSphericalData);
				
				GarviTor.Spatial.PointCloudData fullPointCloud = new GarviTor.Spatial.PointCloudData
				{
					XValues = m_FullMobilePointCloud.XValues,
					YValues = m_FullMobilePointCloud.YValues,
					ZValues = m_FullMobilePointCloud.ZValues,
					Intensity = m_FullMobilePointCloud.Intensity,
					GpsTime = m_FullMobilePointCloud.GpsTime,
				};

				// In template mode the full cloud's raster and spherical data are passed alongside
				// the static ones, so both must have been built with the same rasterProperties.
				equirectangularResampling.ResampleUsingTemplateData(fullPointCloud, fullIndices, fullStandardRaster, fullSphericalData, staticStandardRaster, staticSphericalData, ref populatedCells);
				TryWriteDebugs(rasterProperties, "ResampleUsingTemplate", populatedCells, flashedData);
			}
			else
			{
				GarviTor.Spatial.PointCloudData staticPointCloud = new GarviTor.Spatial.PointCloudData
				{
					XValues = staticScan.XValues,
					YValues = staticScan.YValues,
					ZValues = staticScan.ZValues,
					Intensity = staticScan.Intensity,
					GpsTime = staticScan.GpsTime,
				};
				equirectangularResampling.Resample(staticPointCloud, staticIndices, staticStandardRaster, staticSphericalData, ref populatedCells);
				TryWriteDebugs(rasterProperties, "Resample", populatedCells, flashedData);
			}
			m_Logger.Trace($"Finished resampling - {flashedData.PopulatedCount:n0} cells were populated");


		}

		private void PerformInterpolation(PanoramicRasterProperties rasterProperties, ref FlashedData flashedData)
		{
			// With gap filling off, this stage does nothing and its debug stage is never reported.
			if (UseGapFilling)
			{
				m_Logger.Trace("Performing interpolation...");
				// This is taken before interpolating so the log can report only the cells this
				// stage added.
				int populatedCountBeforeInterpolation = flashedData.PopulatedCount;
				DepthMapInterpolation interpolation = new DepthMapInterpolation(m_Logger, flashedData, rasterProperties)
				{
					UsePlanarInterpolation = UsePlanarInterpolation,
					PlanarRMSTolerance = PlanarRMSToleranceForInterpolation,
					EdgeDetectionRangeThreshold = InterpolationEdgeThreshold,
					MaxWindowSize = MaxInterpolationWindowSize
				};
				List<(int height, int width)> interpolatedCells = null;
				if (DebugStageResults != null)
				{
					interpolatedCells = new List<(int height, int width)>();
				}
				interpolation.Interpolate(ref interpolatedCells);
				TryWriteDebugs(rasterProperties, "Interpolate", interpolatedCells, flashedData);
				m_Logger.Trace(
					$"Finished interpolating - {flashedData.PopulatedCount - populatedCountBeforeInterpolation:n0} additional cells were populated");
			}
		}

		private void PerformEdgeFiltering(PanoramicRasterProperties rasterProperties, ref FlashedData flashedResults)
		{
			m_Logger.Trace("Performing edge filtering...");
			// Edge filtering rewrites flashedResults in place. Removed cells come back as a
			// separate FlashedData, which is why the removed stage is reported from removedData.
			EdgeFiltering.EdgeFilter(rasterProperties, ref flashedResults, out var keptCells, out var removedData, out var removedCells);
			TryWriteDebugs(rasterProperties, "EdgeFilteringKept", keptCells, flashedResults);
			TryWriteDebugs(rasterProperties, "EdgeFilteringRemoved", removedCells, removedData);
			// removedCells is read without a null check, so EdgeFilter has to return a list here
			// even when nothing is debugged.
			m_Logger.Trace(
				$"Finished edge filtering - {removedCells.Count:n0} populated cells were de-populated");
		}

		/// <summary>
		/// Converts the selected points to range, azimuth and elevation as seen from the point of
		/// view. It keeps only points whose range lies within Range, then bins them into raster
		/// cells. Each cell holds a list of indices into the compacted spherical arrays.
		/// </summary>
		private List<int>[,] CalculateDepthMap(T scan, PanoramicRasterProperties rasterProperties, ref int[] indicesToUse, ref int countOfIndicesToUse, out GarviTor.Spatial.PointCloudData sphericalPointData)
		{
			// The stored matrix places the viewpoint in the scene. Its inverse moves the points so
			// that the viewpoint becomes the origin.
			bool transformPointOfView = m_PointOfViewPosition != null;
			Matrix<double> pointOfViewInverse = null;
			if (transformPointOfView)
			{
				pointOfViewInverse = m_PointOfViewPosition.Inverse();
			}

			sphericalPointData = new GarviTor.Spatial.PointCloudData()
			{
				SphericalRange = new double[countOfIndicesToUse],
				SphericalAzimuth = new double[countOfIndicesToUse],
				SphericalElevation = new double[countOfIndicesToUse],
			};

			// In-place compaction: count never passes i, so writing indicesToUse[count] cannot
			// overwrite an index that has not been read yet. Surviving points keep their order.
			int count = 0;
			for (int i = 0; i < countOfIndicesToUse; i++)
			{
				double xPoint = scan.XValues[indicesToUse[i]];
				double yPoint = scan.YValues[indicesToUse[i]];
				double zPoint = scan.ZValues[indicesToUse[i]];

				if (transformPointOfView)
				{
					PointUtilities.TransformBy(xPoint, yPoint, zPoint, pointOfViewInverse, out xPoint, out yPoint, out zPoint);
				}
				double depth = depth = Math.Sqrt(xPoint * xPoint + yPoint * yPoint + zPoint * zPoint);

				// With the default Range of 0 to 120, a point 130 from the viewpoint is dropped.
				// Its index is not kept, so later stages never see it.
				if (Range.IsWithinExtents(depth))
				{
					SphericalCoordinates.CartesianToSphericalCoordinate(xPoint, yPoint, zPoint, depth,
						out var azimuth, out var elevation, AzimuthType.STANDARD);

					sphericalPointData.SphericalRange[count] = depth;
					// Angles are stored in degrees because the histogram edges and DegreesPerPixel
					// are in degrees.
					sphericalPointData.SphericalAzimuth[count] = azimuth.Degrees;
					sphericalPointData.SphericalElevation[count] = elevation.Degrees;
					indicesToUse[count] = indicesToUse[i];
					count++;
				}
			}

			countOfIndicesToUse = count;

			// The arrays were sized for every candidate. Trimming them to count keeps their length
			// equal to the number of surviving indices.
			sphericalPointData.ResizeArrays(count);

			HistCounts2.Run(sphericalPointData.SphericalElevation, sphericalPointData.SphericalAzimuth,
				rasterProperties.AltitudeEdges, rasterProperties.AzimuthEdges, rasterProperties.DegreesPerPixel,
				out var depthMap, m_Logger.Trace);

			return depthMap;
		}

		private void TryWriteDebugs(PanoramicRasterProperties rasterProperties, string stageName,
			List<(int height, int width)> populatedCells, FlashedData flashedData)
		{
			// Debug results are built only when a callback is set. Otherwise FlashResults would
			// scan the whole raster for nothing.
			if (DebugStageResults != null)
			{
				FlashResults stageResults = new FlashResults(flashedData, rasterProperties, m_PointOfViewPosition, populatedCells);
				DebugStageResults(stageResults, stageName);
			}
		}
	}
}
