namespace UserInterfaceLibrary.Enumerations
{
    public enum VertexDeletionResult
    {
        /// <summary>
        /// The first request picks a vertex; a later request deletes it.
        /// </summary>
        VertexSelected, // Nothing deleted - it goes into vertex deletion mode
        VertexDeleted,
        NotEnoughVerticesLeft
    }
}
