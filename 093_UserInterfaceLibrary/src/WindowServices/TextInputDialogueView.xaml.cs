using System.Windows;

namespace UserInterfaceLibrary.WindowServices;
/// <summary>
/// Interaction logic for TextInputDialogueView.xaml
/// </summary>
public partial class TextInputDialogueView : Window
{
	public TextInputDialogueView(string initialText)
	{
		InitializeComponent();
		InputTextBox.Text = initialText;
	}

	public void WindowLoaded(object sender, RoutedEventArgs e)
	{
		// Runs on Loaded rather than in the constructor, because the text box must be in the
		// visual tree before the selection takes effect.
		InputTextBox.SelectAll(); // Will highlight the existing text. Makes subsequent "type-and-overwrite" operations more comfortable for our users.
	}
}
