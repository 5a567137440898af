using System.Linq;

namespace GarviTor.Spatial.PointClouds
{
	/// <summary>
	/// Running average of the points of a cloud that fall in one cell. Colour is averaged over the
	/// coloured points only (RGB not all zero); the cell stays uncoloured when more than the set
	/// percentage of its points are uncoloured.
	/// </summary>
	public class AverageCloudArrayBuilder
	{
		private double m_SumX, m_SumY, m_SumZ, m_SumGpsTime, m_SumIntensity;
		private readonly double[] m_SumRGB = new double[3];
		private int m_Count;
		private int m_ColouredCount;
		private double m_UncolouredPercentage = 100;

		public AverageCloudArrayBuilder(PointCloudData data, int index)
		{
			AddPoint(data, index);
		}

		public void SetUncolouredPercentage(double percentage)
		{
			m_UncolouredPercentage = percentage;
		}

		public void AddPoint(PointCloudData data, int index)
		{
			m_SumX += data.XValues[index];
			m_SumY += data.YValues[index];
			m_SumZ += data.ZValues[index];
			m_SumGpsTime += data.GpsTime?[index] ?? 0;
			m_SumIntensity += data.Intensity?[index] ?? 0;
			var rgb = data.RGB?[index];
			if (rgb != null && rgb.Take(3).Any(c => c != 0))
			{
				for (int i = 0; i < 3; i++)
					m_SumRGB[i] += rgb[i];
				m_ColouredCount++;
			}
			m_Count++;
		}

		public void GetAverage(ref double x, ref double y, ref double z, ref ushort intensity, ref double gpsTime, ref ushort[] rgb)
		{
			x = m_SumX / m_Count;
			y = m_SumY / m_Count;
			z = m_SumZ / m_Count;
			gpsTime = m_SumGpsTime / m_Count;
			intensity = (ushort)System.Math.Round(m_SumIntensity / m_Count);
			rgb = new ushort[3];
			double uncolouredPercentage = 100.0 * (m_Count - m_ColouredCount) / m_Count;
			if (m_ColouredCount > 0 && uncolouredPercentage <= m_UncolouredPercentage)
			{
				for (int i = 0; i < 3; i++)
					rgb[i] = (ushort)System.Math.Round(m_SumRGB[i] / m_ColouredCount);
			}
		}
	}
}
