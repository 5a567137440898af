using GarviTor.Maths.Statistics;
using MathNet.Spatial.Units;
using System.Collections.Concurrent;

namespace GarviTor.Tools.Flash.Common.Flash
{
	/// <summary>
	/// Data structure - holds rasters for Depth, Azimuth, Altitude, Intensity, GpsTime, Persisted Cells.
	/// Persisted rasters are those where the data exists before processing beings.
	/// Some stages add data to the Flash raster data - these do so through the Unpersisted method so any subsequent use
	/// doesn't use derived data in calculations - only persisted data is used.
	/// </summary>
	public class FlashedData
	{
		//Data is stored in 5 2D arrays that represent theta (altitude) in the height direction (y) and phi (azimuth) in the width direction (x). 
		//Other 2 arrays enable storage of Intensity and GpsTime.
		//Each cell is representative of 1 cm * 1 cm (depending on the output raster dimensions specified).
		private double[,] m_DepthMap;
		private Angle[,] m_AzimuthMap;
		private Angle[,] m_AltitudeMap;
		private ushort[,] m_IntensityMap;
		private double[,] m_GpsTime;
		private bool[,] m_PersistedPopulationMap;
		/// <summary>
		/// A concurrent bag is used here, which lets derived cells be recorded from more than one
		/// thread. Those cells are not counted or marked persisted until
		/// PersistAnyUnPersistedUpdates runs.
		/// </summary>
		private System.Collections.Concurrent.ConcurrentBag<(int height, int width)> m_UnpersistedUpdates = new System.Collections.Concurrent.ConcurrentBag<(int height, int width)>();

		public int PopulatedCount { get; private set; }

		public OneDRange DepthMapExtents { get; private set; }


		public FlashedData(uint height, uint width)
		{
			m_DepthMap = new double[height, width];
			m_AzimuthMap = new Angle[height, width];
			m_AltitudeMap = new Angle[height, width];
			m_IntensityMap = new ushort[height, width];
			m_GpsTime = new double[height, width];
			m_PersistedPopulationMap = new bool[height, width];
			// Extents start empty and widen with every depth written, whether persisted or not.
			// Clear never narrows them.
			DepthMapExtents = new OneDRange();
			
		}

		public bool IsPopulated(int height, int width, bool includeUnpersisted = false)
		{
			//If we want to confirm that a further algorithm has placed data in this cell then only consider
			//persisted values (those assigned at the beginning of processing) otherwise derived values may be used
			//which may be un-stable. 
			if (includeUnpersisted)
			{
				// Depth 0 is the "empty" value, so any cell with a positive depth counts,
				// including cells that are not yet persisted.
				return GetDepth(height, width) > 0;
			}
			else
			{
				return m_PersistedPopulationMap[height, width];
			}
		}

		public double GetDepth(int height, int width)
		{
			return m_DepthMap[height, width];
		}

		public Angle GetAzimuth(int height, int width)
		{
			return m_AzimuthMap[height, width];
		}
		
		public Angle GetAltitude(int height, int width)
		{
			return m_AltitudeMap[height, width];
		}

		public ushort GetIntensity(int height, int width)
		{
			return m_IntensityMap[height, width];
		}

		public double GetGpsTime(int height, int width)
		{
			return m_GpsTime[height, width];
		}

		/// <summary>
		/// PopulatedCount is decremented without checking the cell, so call this only on a cell
		/// that is currently counted as populated.
		/// </summary>
		public void Clear(int verticalIndex, int horizontalIndex)
		{
			m_DepthMap[verticalIndex, horizontalIndex] = 0;
			m_AzimuthMap[verticalIndex, horizontalIndex] = Angle.FromDegrees(0);
			m_AltitudeMap[verticalIndex, horizontalIndex] = Angle.FromDegrees(0);
			m_IntensityMap[verticalIndex, horizontalIndex] = 0;
			m_GpsTime[verticalIndex, horizontalIndex] = 0;
			m_PersistedPopulationMap[verticalIndex, horizontalIndex] = false;
			PopulatedCount--;
		}

		/// <summary>
		/// Writes the values but leaves the persisted flag and PopulatedCount unchanged. The cell
		/// is therefore invisible to IsPopulated(…, false) until it is persisted.
		/// </summary>
		public void UnpersistedUpdate(int verticalIndex, int horizontalIndex, double depth, Angle altitude, Angle azimuth,
			ushort intensity, double gpsTime)
		{
			

			AddNewData(verticalIndex, horizontalIndex, depth, altitude, azimuth, intensity, gpsTime);

			m_UnpersistedUpdates.Add((verticalIndex, horizontalIndex));
		}

		public void PersistedUpdate(int verticalIndex, int horizontalIndex, double depth, Angle altitude, Angle azimuth,
			ushort intensity, double gpsTime)
		{
		
			AddNewData(verticalIndex, horizontalIndex, depth, altitude, azimuth, intensity, gpsTime);
			this.m_PersistedPopulationMap[verticalIndex, horizontalIndex] = true;
			// The count grows on every call, so writing the same cell twice counts it twice.
			this.PopulatedCount++;
		}

		public void PersistAnyUnPersistedUpdates()
		{
			foreach (var unpersistedUpdate in m_UnpersistedUpdates)
			{
				m_PersistedPopulationMap[unpersistedUpdate.height, unpersistedUpdate.width] = true;
			}

			// The bag's Count includes duplicates, so a cell updated twice before persisting adds
			// 2 to PopulatedCount.
			PopulatedCount += m_UnpersistedUpdates.Count;

			m_UnpersistedUpdates.Clear();
		}

		private void AddNewData(int verticalIndex, int horizontalIndex, double depth, Angle altitude, Angle azimuth,
			ushort intensity, double gpsTime)
		{
			m_DepthMap[verticalIndex, horizontalIndex] = depth;
			m_AltitudeMap[verticalIndex, horizontalIndex] = altitude;
			m_AzimuthMap[verticalIndex, horizontalIndex] = azimuth;
			m_IntensityMap[verticalIndex, horizontalIndex] = intensity;
			m_GpsTime[verticalIndex, horizontalIndex] = gpsTime;

			DepthMapExtents.UpdateExtents(depth);
		}

		public void ReconstructPoint(int verticalIndex, int horizontalIndex, out double x, out double y, out double z)
		{
			GarviTor.Spatial.Transformations.SphericalCoordinates.SphericalToCartesianCoordinate(m_AzimuthMap[verticalIndex, horizontalIndex],
				m_AltitudeMap[verticalIndex, horizontalIndex], m_DepthMap[verticalIndex, horizontalIndex], out x, out y, out z);
		}
	}
}
