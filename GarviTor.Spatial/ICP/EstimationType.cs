namespace GarviTor.Spatial.ICP
{
	/// <summary>
	/// How each ICP iteration estimates the transformation from its correspondences.
	/// </summary>
	public enum EstimationType
	{
		/// <summary>Point to point, rigid.</summary>
		ICP,
		/// <summary>Generalised ICP (computed here as point to plane on the reference's surface normals).</summary>
		GICP,
		/// <summary>Constrained generalised ICP: GICP honouring the axis constraints.</summary>
		CGICP,
		/// <summary>Point to plane, rigid.</summary>
		EstimationPointToPlane,
		/// <summary>Point to point, rigid (rotation and translation).</summary>
		Rigid_TranslationAndRotation
	}
}
