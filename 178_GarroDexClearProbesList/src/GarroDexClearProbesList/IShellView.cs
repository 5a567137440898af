namespace GarroDexClearProbesList
{
    /// <summary>
    /// Defines the interface of the shell view
    /// </summary>
    public interface IShellView
    {
        /// <summary>
        /// Sets the message to display to the user
        /// </summary>
        /// <param name="message"></param>
        void ShowMessage(string message);

        /// <summary>
        /// Displays a dialog to the user
        /// </summary>
        /// <param name="message"></param>
        void ShowMessageDialog(string message);

        /// <summary>
        /// Sets the status message to display the user
        /// </summary>
        /// <param name="message"></param>
        void ShowStatusMessage(string message);
    }
}
