/*
 * Holds one snapshot of progress to display: a percentage, a message and its type, and flags for
 * closing the window and showing a support message.
 */
namespace Velnonor.Licensing.BackgroundApp.Models
{
    public class ProgressState
    {
        /// <summary>
        /// Chains to the full constructor with the support message hidden.
        /// </summary>
        public ProgressState(int percentage, string message, ProgressMessageType messageType, bool closeWindow) 
            : this(percentage, message, messageType, closeWindow, false)
        {
        }

        public ProgressState(int percentage, string message, ProgressMessageType messageType, bool closeWindow, bool supportMessageIsVisible)
        {
            Percentage = percentage;
            Message = message;
            MessageType = messageType;
            CloseWindow = closeWindow;
            // A negative percentage marks progress as indeterminate; for example -1 gives false,
            // while 0 or 50 give true.
            IsDeterminate = percentage >= 0;
            SupportMessageIsVisible = supportMessageIsVisible;
        }

        public bool CloseWindow { get; set; }
        public int Percentage { get; set; }
        public string Message { get; set; }
        public bool IsDeterminate { get; set; }
        public bool SupportMessageIsVisible { get; set; }
        public ProgressMessageType MessageType { get; set; }
    }
}
