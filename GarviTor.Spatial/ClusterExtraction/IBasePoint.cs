namespace GarviTor.Spatial.ClusterExtraction
{
	/// <summary>
	/// A point the cluster search can place: its coordinates.
	/// </summary>
	public interface IBasePoint
	{
		double X { get; }

		double Y { get; }

		double Z { get; }
	}
}
