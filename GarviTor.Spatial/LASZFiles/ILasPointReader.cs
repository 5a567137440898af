using laszip.net;

namespace GarviTor.Spatial.LASZFiles
{
	/// <summary>
	/// Collects the points of a LAS file as LASZFileReadWrite reads them: InitialisePointCollection
	/// is called once with the number of points to come, then Add once for each point.
	/// </summary>
	public interface ILasPointReader
	{
		int Count { get; }

		laszip_header Header { get; }

		void InitialisePointCollection(int size, laszip_header header);

		void Add(laszip_point point);
	}

	public interface ILasPointReaderPointArrays
	{
		double[] XValues { get; }
		double[] YValues { get; }
		double[] ZValues { get; }
	}

	public interface ILasPointReaderIntensity
	{
		ushort[] Intensity { get; }
	}

	public interface ILasPointReaderGPSTimeArray
	{
		double[] GpsTime { get; }
	}
}
