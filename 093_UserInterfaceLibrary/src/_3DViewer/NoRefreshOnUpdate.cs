namespace UserInterfaceLibrary._3DViewer
{
	/// <summary>
	/// Instructions to leave the existing viewer unchanged when the data is updated.
	/// </summary>
	public sealed class NoRefreshOnUpdate : ILayerUpdateBehaviour
	{
		/// <summary>
		/// Double dispatch: the visitor's overload for this type lets a layer leave the viewer
		/// untouched when its data is updated.
		/// </summary>
		public void Accept(ILayerUpdateBehaviourVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
