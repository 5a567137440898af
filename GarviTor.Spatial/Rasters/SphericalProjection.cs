namespace GarviTor.Spatial.Rasters
{
	/// <summary>
	/// Projects points seen from the origin through a kernel along their rays.
	/// </summary>
	public class SphericalProjection
	{
		private readonly ExponentialInversionKernel m_Kernel;

		public SphericalProjection(ExponentialInversionKernel kernel)
		{
			m_Kernel = kernel;
		}

		public void Process(GeoXYZDataPoint point, out double x, out double y, out double z)
		{
			m_Kernel.Transform(point.X, point.Y, point.Z, out x, out y, out z);
		}
	}
}
