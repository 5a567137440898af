/*
 * Backs a yes/no confirmation window with a header, a question, an optional warning icon and
 * Yes/No captions that default to the localised strings unless non-empty overrides are given.
 */
using System.Windows;
using System.Windows.Input;
using UtilitiesWindows;
using UserInterfaceLibrary.Localisation;
using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.WindowServices;

public class YesNoConfirmationDialogControlViewModel : ViewModel
{
    public string Header { get; private set; }
    public string Question { get; private set; }
    public string Yes { get; private set; } = UIStrings.YES;
    public string No { get; private set; } = UIStrings.NO;

    public bool Result { get; private set; }
    /// <summary>
    /// Defaults to true through the constructor, so callers must pass false to hide the icon.
    /// </summary>
    public bool ShowWarningIcon { get; private set; }   
    public ICommand YesCommand { get; private set; }
    public ICommand NoCommand { get; private set; }
    public YesNoConfirmationDialogControlViewModel(string header, string question, 
                                                   bool showWarningIcon = true, 
                                                   string yes = null, 
                                                   string no = null) 
        : base(false)
    {
        Header = header;
        Question = question;
        ShowWarningIcon = showWarningIcon;

        if(!string.IsNullOrEmpty(yes))
        {
			Yes = yes;
        }
		if (!string.IsNullOrEmpty(no))
		{
			No = no;
		}

		// Each command expects the Window as its parameter, stores the answer in Result and closes
		// that window; Result stays false if the window is closed without either command.
		YesCommand = new GenericCommand<Window>(w =>
        {
			Result = true;
            w.Close();
        });
        NoCommand = new GenericCommand<Window>(w =>
        {
			Result = false;
            w.Close();
        });
    }
}
