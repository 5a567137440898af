using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using GarviTor.Spatial.PointClouds;
using GarviTor.Spatial.Rasters;
using MathNet.Numerics.LinearAlgebra;
using PointCloudData = GarviTor.Spatial.PointCloudData;

namespace GarviTor.Tools.Flash.Common.Flash
{
	/// <summary>
	/// Holds the results of the Flash stages
	/// </summary>
	public class FlashResults
	{
		private FlashedData m_FlashedData;
		private PanoramicRasterProperties m_RasterProperties;
		private Matrix<double> m_PointOfViewPosition;
		private List<(int height, int width)> m_CellIndices;

		public FlashResults(FlashedData flashedData, PanoramicRasterProperties rasterProperties, Matrix<double> pointOfViewPosition,
			List<(int height, int width)> cellIndices)
		{
			m_FlashedData = flashedData;
			m_RasterProperties = rasterProperties;
			m_PointOfViewPosition = pointOfViewPosition;

			// A supplied list is used as it is, even when empty. Only null triggers the
			// full-raster scan.
			if (cellIndices != null)
			{
				m_CellIndices = cellIndices;
				return;
			}

			//No cells supplied so use every populated cell.
			for (int verticalIndex = 0; verticalIndex < rasterProperties.Height; verticalIndex++)
			{
				for (int horizontalIndex = 0; horizontalIndex < rasterProperties.Width; horizontalIndex++)
				{
					if (m_FlashedData.IsPopulated(verticalIndex, horizontalIndex, false))
					{
						if (m_CellIndices == null)
						{
							m_CellIndices = new List<(int height, int width)>();
						}
						m_CellIndices.Add((verticalIndex, horizontalIndex));
					}
				}
			}
		}

		/// <summary>
		/// Reconstructs the array that the algorithm was really trying to visualise between all the stages.
		/// We can use the altitude, azimuth, depth maps and intensity and gpstimes, to reconstruct most of these and
		/// for certain distances as per the algo thresholds (look for max elevation between cells (and hence azimuth)).
		/// A new point array can the be built using this map - which is incidentally where all our holes are!
		/// </summary>
		/// <param name="flashResults">The cloudpoints as the Flash algorithm would have wanted to see them.</param>
		/// <param name="errorMessage">Details of error that occurred.</param>
		/// <returns></returns>
		public bool ReconstructArray(out PointCloudData flashResults, out string errorMessage)
		{
			// m_CellIndices stays null when the constructor scan finds no populated cell.
			int count = m_CellIndices == null ? 0 : m_CellIndices.Count;
			if (count == 0)
			{
				errorMessage = "No flashed data found";
				flashResults = null;
				return false;
			}

			//Take this for accuracy (having created the raster which we now don't have)
			PointCloudData results = new PointCloudData
			{
				XValues = new double[count],
				YValues = new double[count],
				ZValues = new double[count],
				Intensity = new ushort[count],
				GpsTime = new double[count],
				RowIndices = new int[count],
				ColumnIndices	= new int[count]
			};

			int currentIndex = 0;

			//This function is called for each of the cell indices.
			Action<int, int> skipEmptyCells = (verticalIndex, horizontalIndex) =>
				{
					if (ReconstructPoint(m_FlashedData, m_RasterProperties, verticalIndex, horizontalIndex,
						out results.XValues[currentIndex], out results.YValues[currentIndex],
						out results.ZValues[currentIndex],
						out results.Intensity[currentIndex], 
						out results.GpsTime[currentIndex]))
					{
						results.RowIndices[currentIndex] = verticalIndex;
						results.ColumnIndices[currentIndex] = horizontalIndex;
						currentIndex++;
					}
				};

			CellIndicesLoop(skipEmptyCells, m_CellIndices);

			//Skipped cells leave unused entries, so trim the ends of the arrays.
			if (currentIndex != count)
			{
				results.ResizeArrays(currentIndex);
			}

			flashResults = results;
			errorMessage = string.Empty;
			return true;
		}

		//Reconstructs empty cells
		public bool GenerateEmptyCellPointsArray(out PointCloudData flashResults, out string errorMessage)
		{
			// Arrays are sized for the whole raster because the number of empty cells isn't known
			// until the loop has run. They are trimmed afterwards.
			uint count = m_RasterProperties.Height * m_RasterProperties.Width;
			if (count == 0)
			{
				errorMessage = "No flashed data found";
				flashResults = null;
				return false;
			}

			//Take this for accuracy (having created the raster which we now don't have)
			PointCloudData results = new PointCloudData
			{
				XValues = new double[count],
				YValues = new double[count],
				ZValues = new double[count],
				RowIndices = new int[count],
				ColumnIndices = new int[count]
			};

			int currentIndex = 0;

			//This function is iterated over in the 2 for loops below.
			Action<int, int> skipPopulatedCells = (verticalIndex, horizontalIndex) =>
			{
				if (!m_FlashedData.IsPopulated(verticalIndex, horizontalIndex, false))
				{
					// Empty cells have no depth, so each becomes a unit-length direction along
					// that cell's ray, moved back into scene coordinates.
					ReconstructVector(verticalIndex, horizontalIndex,
						out results.XValues[currentIndex],
						out results.YValues[currentIndex],
						out results.ZValues[currentIndex]);
					results.RowIndices[currentIndex] = verticalIndex;
					results.ColumnIndices[currentIndex] = horizontalIndex;
					
					currentIndex++;
				}
			};

			AllCellsLoop(skipPopulatedCells);

			//Trim the end of the arrays so they meet the current array size.
			results.ResizeArrays(currentIndex);

			flashResults = results;
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
        /// Raster maps aren't very interesting if shown as the vectors with point cloud viewers and no colours 
        /// Rasters themselves can be output from the input data and curtesy of the implicit x,y, colorize algorithms we can see this data from the PointCloudExporter form.
        /// However these only show the raw data (before resampling, interpolation etc).
        /// Data can be reconstituted from the current cell data (in the class variables above) using the reverse transform data.
        /// A best guess can then be assigned to the reconstructed data using intensity, but it would be better if we 
        /// reconstructed using a factor of depth data - with additional colours. A rasterised image showing raster images could have been pulled out but rather than 
        /// taking data from either a file or from image processing that might at a later date be the pre携ed option to this reconstructed data is provided ;0).
        /// </summary>
        /// <param name="flashResults"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool ReconstructRasterArray(out PointCloudData flashResults, out string errorMessage)
		{
			int count = m_CellIndices == null ? 0 : m_CellIndices.Count;
			if (count == 0)
			{
				errorMessage = "No flashed data found";
				flashResults = null;
				return false;
			}

			Dictionary<int, Color> rasterColourGradiant = GetRasterColourMap();

			PointCloudData results = new PointCloudData
			{
				XValues = new double[count],
				YValues = new double[count],
				ZValues = new double[count],
				Intensity = new ushort[count],
				GpsTime = new double[count],
				RGB = new ushort[count][],
				RowIndices = new int[count],
				ColumnIndices = new int[count]
			};

			int currentIndex = 0;
			//All participant point clouds x,y for the raster images, representative of cm, colour based on depth only.
			void reconstructFunctionality(int verticalIndex, int horizontalIndex)
			{
				// Cells that are listed but not persisted are skipped. This is why the arrays may
				// need trimming below.
				if (m_FlashedData.IsPopulated(verticalIndex, horizontalIndex,false) &&
				    ReconstructRasterPoint(m_FlashedData, verticalIndex, horizontalIndex, rasterColourGradiant, out results.XValues[currentIndex],
					    out results.YValues[currentIndex], out results.Intensity[currentIndex],
					    out results.GpsTime[currentIndex], out results.RGB[currentIndex]))
				{
					results.RowIndices[currentIndex] = verticalIndex;
					results.ColumnIndices[currentIndex] = horizontalIndex;
					currentIndex++;
				}
			};

			CellIndicesLoop(reconstructFunctionality, m_CellIndices);


			if (currentIndex == 0)
			{
				errorMessage = "No flashed data found";
				flashResults = null;
				return false;
			}

			//Some points with 0 depth values are skipped so need to truncate the ends of the arrays to maintain the data.
			if (currentIndex != count)
			{
				results.ResizeArrays(currentIndex);
			}

			flashResults = results;
			errorMessage = string.Empty;
			return true;
		}

		//Iterates through all cells of the raster.
		private void AllCellsLoop(Action<int, int> loopFunctionality)
		{
			for (int verticalIndex = 0; verticalIndex < m_RasterProperties.Height; verticalIndex++)
			{
				for (int horizontalIndex = 0; horizontalIndex < m_RasterProperties.Width; horizontalIndex++)
				{
					loopFunctionality(verticalIndex, horizontalIndex);
				}
			}
		}

		private void CellIndicesLoop(Action<int, int> loopFunctionality,
			List<(int height, int width)> cellIndices)
		{
			foreach (var cellIndex in cellIndices)
			{
				loopFunctionality(cellIndex.height, cellIndex.width);
			}
		}

		private void ReconstructVector(int verticalIndex, int horizontalIndex, out double x, out double y, out double z)
		{
			m_RasterProperties.ReconstructPoint(1, verticalIndex, horizontalIndex, out x, out y, out z);

			if (m_PointOfViewPosition != null)
			{
				PointUtilities.TransformBy(x, y, z, m_PointOfViewPosition, out x, out y, out z);
			}
		}

		private bool ReconstructPoint(FlashedData flashedData, PanoramicRasterProperties rasterProperties, int verticalIndex, int horizontalIndex, out double x, out double y, out double z, out ushort intensity, out double gpsTime)
		{
			if (!flashedData.IsPopulated(verticalIndex, horizontalIndex, false))
			{
				x = double.NaN;
				y = double.NaN;
				z = double.NaN;
				intensity = 0;
				gpsTime = 0;
				return false;
			}

			flashedData.ReconstructPoint(verticalIndex, horizontalIndex, out x, out y, out z);

			// The stored angles are relative to the viewpoint. Applying the forward matrix returns
			// the point to the original scan frame.
			if (m_PointOfViewPosition != null)
			{
				PointUtilities.TransformBy(x, y, z, m_PointOfViewPosition, out x, out y, out z);
			}

			intensity = flashedData.GetIntensity(verticalIndex, horizontalIndex);
			gpsTime = flashedData.GetGpsTime(verticalIndex, horizontalIndex);

			return true;
		}

		private bool ReconstructRasterPoint(FlashedData results, int verticalIndex, int horizontalIndex,
			Dictionary<int, Color> rasterColourGradiant, out double x, out double y, out ushort intensity, out double gpsTime, out ushort[] rgb)
		{

			
			Color color = Color.White;

			// With a zero depth spread the normalisation would divide by zero, so every point
			// stays white.
			if (results.DepthMapExtents.Maximum - results.DepthMapExtents.Minimum > 0)
			{
				double normalisedDepth = (results.GetDepth(verticalIndex, horizontalIndex) - results.DepthMapExtents.Minimum) /
				                         (results.DepthMapExtents.Maximum - results.DepthMapExtents.Minimum);

				// Depth is scaled to 0–254. For example, with extents 2 to 12, a depth of 7 gives
				// 0.5 × 254 = 127. A key that is missing leaves color at default, which the check
				// below turns into Black.
				rasterColourGradiant.TryGetValue((int) (normalisedDepth * 254), out color);

				//There was a black hole in processing - colour it black (the text was white)
				if (color.R == 0 && color.G == 0 && color.B == 0)
				{
					color = Color.Black;
				}
			}

			rgb = new ushort[] { color.R, color.G, color.B };

			// The position is the raster layout at 0.01 per cell, not a scene location. Row 150
			// and column 300 give x 1.5 and y 3.0.
			x = verticalIndex * 0.01;
			y = horizontalIndex * 0.01;
			intensity = results.GetIntensity(verticalIndex, horizontalIndex);
			gpsTime = results.GetGpsTime(verticalIndex, horizontalIndex);
			return true;
		}

		//Colour gradiant for raster images. Uses a simple gradiant built from the list below.
		private Dictionary<int, Color> GetRasterColourMap()
		{
			Bitmap objBitmap = new Bitmap(255, 1);

			//load a 1px height 255px length linear brush.
			LinearGradientBrush objLinearGrBrush = new LinearGradientBrush(
				new RectangleF(0, 0, 255, 5),
				Color.Black,
				Color.Black,
				0F,
				false);

			objLinearGrBrush.InterpolationColors = new ColorBlend
			{
				Positions = new[] { 0F, 1.0F / 6F, 2.0F / 6F, 3.0F / 6F, 4.0F / 6F, 5.0F / 6F, 1F },
				Colors = new[]
					{Color.Purple, Color.Indigo, Color.Blue, Color.Green, Color.Yellow, Color.Orange, Color.Red}
			};

			//draw a filled rectangle to the bitmap object using the brush object.
			Graphics.FromImage(objBitmap).FillRectangle(objLinearGrBrush,
				new RectangleF(0, 0, objBitmap.Width, objBitmap.Height));

			Dictionary<int, Color> dict = new Dictionary<int, Color>();
			// 255 samples, keys 0–254, match the range produced by normalisedDepth × 254.
			for (int i = 0; i < 255; i++)
			{
				dict.Add(i, objBitmap.GetPixel(i, 0));
			}

			return dict;
		}
	}
}
