/*
 * Builds the dialogue service on first access from two themed button styles in the application
 * resources and reuses that instance afterwards.
 */
using GarviTor.WPF.Dialogues;
using System.Windows;
using System.Windows.Controls;

namespace GarviTor.A2CViewer.CommonWPF.Dialogues;

public class A2CViewerDialogueServices
{
    static DialogueServices m_A2CViewerDialogues;
    public static DialogueServices A2CViewerDialogues
    {
        get
        {
            if (m_A2CViewerDialogues == null)
            {
                var yesButton = new Style();
                try
                {
                    yesButton = Application.Current.Resources["ThemedYesButton"] as Style;
                }
                catch { }

                // If a lookup throws, the yes style falls back to a new empty Style and the no
                // style falls back to the yes style.
                var noButton = yesButton;
                try
                {
                    noButton = Application.Current.Resources["ThemedNoButton"] as Style;
                }
                catch { }

                m_A2CViewerDialogues = new DialogueServices(yesButton, noButton);
            }
            return m_A2CViewerDialogues;
        }
    }
    /// <summary>
    /// With no public constructor, callers reach the service only through the static property.
    /// </summary>
    private A2CViewerDialogueServices() { }
}
