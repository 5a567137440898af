namespace VELNONOR.Presentation.Controls
{
    /// <summary>
    /// The dialog that asks the user a question and offers the answers as buttons.
    /// </summary>
    public class PromptDialog : Dialog
    {
    }
}
