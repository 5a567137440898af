namespace GarviTor.WPF.DragDrop
{
    /// <summary>
    /// A view model that takes the files dropped on its view (see <see cref="FileDragDropHelper"/>).
    /// </summary>
    public interface IFileDragDropTarget
    {
        void OnFileDrop(object sender, string[] filePaths);
    }
}
