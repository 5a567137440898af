/*
 * Backs a text-input dialogue with a header, a message, editable text and two buttons whose
 * captions default to the localised OK and Cancel strings unless non-empty overrides are given.
 */
using UtilitiesWindows;
using System.Windows;
using System.Windows.Input;
using UserInterfaceLibrary.Localisation;
using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.WindowServices;

public class TextInputDialogueViewModel : ViewModel
{
	public string Header { get; private set; }
	public string Message { get; private set; }
	public string Ok { get; private set; } = UIStrings.OK;
	public string Cancel { get; private set; } = UIStrings.CANCEL;

	public bool Result { get; private set; }
	public string InputText { get; set; }
	public ICommand OkCommand { get; private set; }
	public ICommand CancelCommand { get; private set; }
	public TextInputDialogueViewModel(string header, string message, string initialText, string ok = null, string cancel = null) : base(false)
	{
		Header = header;
		Message = message;
		InputText = initialText;

		if (!string.IsNullOrEmpty(ok))
		{
			Ok = ok;
		}
		if (!string.IsNullOrEmpty(cancel))
		{
			Cancel = cancel;
		}

		// Both commands take the hosting Window as their parameter, record Result and then close
		// it; closing the window any other way leaves Result at its default of false.
		OkCommand = new GenericCommand<Window>(w =>
		{
			Result = true;
			w.Close();
		});
		CancelCommand = new GenericCommand<Window>(w =>
		{
			Result = false;
			w.Close();
		});
	}
}
