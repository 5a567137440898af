namespace UserInterfaceLibrary._3DViewer
{
	/// <summary>
	/// Instructions to retain any existing selection when the data is updated.
	/// </summary>
	public sealed class RetainSelectionOnUpdate : ILayerUpdateBehaviour
	{
		/// <summary>
		/// Double dispatch: the visitor's overload for this type decides how a layer keeps its
		/// selection when its data is updated.
		/// </summary>
		public void Accept(ILayerUpdateBehaviourVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
