using System.Windows;

namespace GarviTor.WPF.Dialogues
{
    /// <summary>
    /// The running app's dialogues, with the yes/no button styles of its skin.
    /// </summary>
    public static class ApplicationDialogueService
    {
        private static DialogueServices s_AppDialogues;

        /// <summary>
        /// Built on first use from the skin's "ThemedYesButton" / "ThemedNoButton" styles, then shared.
        /// </summary>
        public static DialogueServices AppDialogues => s_AppDialogues ??= new DialogueServices(
            Application.Current?.TryFindResource("ThemedYesButton") as Style,
            Application.Current?.TryFindResource("ThemedNoButton") as Style);
    }
}
