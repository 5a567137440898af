/*
 * Three readers form an inheritance chain, each adding one parallel array: the base stores scaled
 * X, Y and Z, the next adds GPS time, the last adds intensity. Each InitialisePointCollection
 * override calls base first and then allocates its own array of the same size. Each Add override
 * writes its own value at m_Count before calling base.Add, because only the base increments
 * m_Count.
 */
using GarviTor.Spatial.LASZ;
using laszip.net;

namespace GarviTor.Spatial.LASZFiles
{
	/// <summary>
	/// Reads the coordinates of every point into three arrays.
	/// </summary>
	public class LasPointReaderArray : ILasPointReader, ILasPointReaderPointArrays
	{
		/// <summary>
		/// Empty until InitialisePointCollection runs, so the properties return zero-length arrays
		/// rather than null before a read.
		/// </summary>
		protected double[] m_XValues = new double[0];
		protected double[] m_YValues = new double[0];
		protected double[] m_ZValues = new double[0];
		protected int m_Count;

		public double[] XValues => m_XValues;
		public double[] YValues => m_YValues;
		public double[] ZValues => m_ZValues;
		public int Count => m_Count;
		public laszip_header Header { get; private set; }

		public virtual void InitialisePointCollection(int size, laszip_header header)
		{
			Header = header;
			m_Count = 0;
			m_XValues = new double[size];
			m_YValues = new double[size];
			m_ZValues = new double[size];
		}

		public virtual void Add(laszip_point point)
		{
			m_XValues[m_Count] = point.XFromPoint(Header);
			m_YValues[m_Count] = point.YFromPoint(Header);
			m_ZValues[m_Count] = point.ZFromPoint(Header);
			// The only place the shared index advances; the subclasses depend on this.
			m_Count++;
		}
	}

	/// <summary>
	/// Reads coordinates and GPS time.
	/// </summary>
	public class LasPointReaderArrayAndTime : LasPointReaderArray, ILasPointReaderGPSTimeArray
	{
		protected double[] m_GpsTime = new double[0];

		public double[] GpsTime => m_GpsTime;

		public override void InitialisePointCollection(int size, laszip_header header)
		{
			base.InitialisePointCollection(size, header);
			m_GpsTime = new double[size];
		}

		public override void Add(laszip_point point)
		{
			// Must come before base.Add, which increments m_Count; for the first point, time goes
			// to index 0, then base writes XYZ at 0 and sets m_Count to 1.
			m_GpsTime[m_Count] = point.gps_time;
			base.Add(point);
		}
	}

	/// <summary>
	/// Reads coordinates, GPS time and intensity.
	/// </summary>
	public class LasPointReaderArrayTimeAndIntensity : LasPointReaderArrayAndTime, ILasPointReaderIntensity
	{
		protected ushort[] m_Intensity = new ushort[0];

		public ushort[] Intensity => m_Intensity;

		public override void InitialisePointCollection(int size, laszip_header header)
		{
			base.InitialisePointCollection(size, header);
			m_Intensity = new ushort[size];
		}

		public override void Add(laszip_point point)
		{
			m_Intensity[m_Count] = point.intensity;
			base.Add(point);
		}
	}
}
