/*
 * Collects points streamed from a LAS/LAZ reader into parallel per-point arrays and sorts the
 * index of each kept point into an active list or an excluded list. InitialisePointCollection must
 * run first: it stores the header used to scale coordinates and sizes the arrays to the point
 * count. Each later Add call writes slot m_Count and then advances it. Points outside an optional
 * extents box still use up a slot but go into neither index list, so Count can exceed
 * ActiveIndicesCount plus ExcludedIndicesCount.
 */
using System;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using laszip.net;
namespace GarviTor.Tools.DataCleaning.Common;

public class DataCleanerPointReader : ILasPointReader
{
	public double[] XValues => m_XValues;
	public double[] YValues => m_YValues;
	public double[] ZValues => m_ZValues;
	public ushort[] Intensity => m_Intensity;
	public double[] GpsTime => m_GpsTime;
	public ushort[][] RGB => m_RGB;
	public byte[] Classifications => m_Classifications;
	public laszip_header Header { get; private set; }
	/// <summary>
	/// Both index arrays are sized to the full point count, and only their first ActiveIndicesCount
	/// and ExcludedIndicesCount entries are filled.
	/// </summary>
	public int[] ActiveIndices => m_ActiveIndices;
	public int[] ExcludedIndices => m_ExcludedIndices;

	protected byte[] m_Classifications = Array.Empty<byte>();
	private bool m_UseExtentsConstraint;
	private bool m_ExcludeClassifications;
	private ThreeDRange m_ExtentConstraint;
	private byte[] m_ClassificationsToExclude;

	protected double[] m_XValues = Array.Empty<double>();
	protected double[] m_YValues = Array.Empty<double>();
	protected double[] m_ZValues = Array.Empty<double>();
	protected ushort[] m_Intensity = Array.Empty<ushort>();
	protected double[] m_GpsTime = Array.Empty<double>();
	protected ushort[][] m_RGB = Array.Empty<ushort[]>();
	/// <summary>
	/// Slot that the next Add writes, which is also the number of points seen so far, rejected ones
	/// included.
	/// </summary>
	protected int m_Count;
	protected int[] m_ActiveIndices = Array.Empty<int>();
	protected int[] m_ExcludedIndices = Array.Empty<int>();
	public int m_ActiveIndicesCount;
	public int m_ExcludedIndicesCount;

	public int Count => m_Count;
	public int ActiveIndicesCount => m_ActiveIndicesCount;
	public int ExcludedIndicesCount => m_ExcludedIndicesCount;
	/// <summary>
	/// Set these flags before InitialisePointCollection, because arrays whose flag is unset stay
	/// empty and Add writes only the arrays whose flag is set.
	/// </summary>
	public bool ReadXYZ { get; set; }
	public bool ReadIntensity { get; set; }
	public bool ReadGpsTime { get; set; }
	public bool ReadRGB { get; set; }

	public void SetExtentsConstraint(ThreeDRange extents)
	{
		m_ExtentConstraint = extents;
		m_UseExtentsConstraint = true;
	}

	public void SetClassificationsToExclude(byte[] classifications)
	{
		m_ClassificationsToExclude = classifications;
		m_ExcludeClassifications = true;
	}

	public void Add(laszip_point point)
	{
		//if either xyz values are required then calculate and assign
		if (ReadXYZ)
		{
			m_XValues[m_Count] = point.XFromPoint(Header);
			m_YValues[m_Count] = point.YFromPoint(Header);
			m_ZValues[m_Count] = point.ZFromPoint(Header);
		}

		//Check if the extents constrain is on
		if (m_UseExtentsConstraint)
		{	
			if (ReadXYZ) //If the xyz values are already available to reuse then do so
			{
				if (!m_ExtentConstraint.IsPointWithinExtents(m_XValues[m_Count], m_YValues[m_Count], m_ZValues[m_Count]))
				{
					// A rejected point still advances m_Count, so each later point's index stays
					// equal to its position in the Add sequence, and its classification slot keeps
					// the default of zero.
					m_Count++;
					return;
				}
			}
			else //Otherwise calculate the values from the point
			{
				// Without ReadXYZ the coordinates are computed only for this test and are then
				// discarded.
				var xValue = point.XFromPoint(Header);
				var yValue = point.YFromPoint(Header);
				var zValue = point.ZFromPoint(Header);
				if (!m_ExtentConstraint.IsPointWithinExtents(xValue, yValue, zValue))
				{
					m_Count++;
					return;
				}
			}
		}

		//We need to read the classification
		m_Classifications[m_Count] = point.classification;

		//Read additional properties if set to do so
		if (ReadIntensity)
			m_Intensity[m_Count] = point.intensity;

		if (ReadGpsTime)
			m_GpsTime[m_Count] = point.gps_time;

		if (ReadRGB)
		{
			// Each kept point gets its own three-element copy, and rejected points leave a null
			// entry.
			m_RGB[m_Count] = new ushort[3];
			Array.Copy(point.rgb, m_RGB[m_Count], 3);
		}

		//Add the current index to the collection of active or ignored indices
		if (m_ExcludeClassifications)
		{
			// Example: with 7 in the exclusion set, a class-7 point in slot 4 appends 4 to
			// ExcludedIndices, and any other class appends 4 to ActiveIndices.
			if (m_ClassificationsToExclude.Contains(point.classification))
			{
				m_ExcludedIndices[m_ExcludedIndicesCount] = m_Count;
				m_ExcludedIndicesCount++;
			}
			else
			{
				m_ActiveIndices[m_ActiveIndicesCount] = m_Count;
				m_ActiveIndicesCount++;
			}
		}
		else
		{
			m_ActiveIndices[m_ActiveIndicesCount] = m_Count;
			m_ActiveIndicesCount++;
		}

		//Increase the count of points loaded
		m_Count++;
	}

	public void InitialisePointCollection(int size, laszip_header header)
	{
		Header = header;

		// Index and classification arrays are always allocated because Add writes them for every
		// kept point.
		m_ExcludedIndices = new int[size];
		m_ActiveIndices = new int[size];
		m_Classifications = new byte[size];

		if (ReadXYZ)
		{
			m_XValues = new double[size];
			m_YValues = new double[size];
			m_ZValues = new double[size];
		}

		if (ReadIntensity)
		{
			m_Intensity = new ushort[size];
		}

		if (ReadGpsTime)
		{
			m_GpsTime = new double[size];
		}

		if (ReadRGB)
		{
			m_RGB = new ushort[size][];
		}
	}
}
