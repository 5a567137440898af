/*
 * Shows a modal combo-box dialog built from the stored header, label, options and undefined-entry
 * flag, then reports the user's choice through the callback given at construction.
 */
using System.Collections.Generic;
using System;
using UserInterfaceLibrary.Dialog;

namespace UserInterfaceLibrary.WindowServices;

public class ComboBoxDialogService : IWindowDialogService
{
    public bool Result { get; private set; }

    public string SelectionOption { get; private set; }

    private string m_Header;

    private string m_Label;

    private IEnumerable<string> m_Options;

    private bool m_IncludeUndefined;

    private Action<string> m_Callback;

    public ComboBoxDialogService(string header, string label, IEnumerable<string> options, bool includeUndefined, Action<string> callback)
    {
        m_Header = header;
        m_Label = label;
        m_Options = options;
        m_IncludeUndefined = includeUndefined;
        m_Callback = callback;
    }

    public void ShowDialog()
    {
        ComboBoxDialog theComboBoxDialog = new ComboBoxDialog()
        {
            
        };

        ComboBoxDialogViewModel theViewModel = new ComboBoxDialogViewModel(m_Header, m_Label, m_Options, m_IncludeUndefined);

        theComboBoxDialog.DataContext = theViewModel;

		theComboBoxDialog.ShowDialog();

		// Checked after the modal call returns: a true DialogResult hands the view model's
		// SelectedOption to the callback, and any other outcome hands it null, so callers must
		// treat null as a cancelled choice.
		if(theComboBoxDialog.DialogResult.Value)
        {

            m_Callback.Invoke(theViewModel.SelectedOption);
		}
		else
		{
			m_Callback.Invoke(null);
		}
    }
}
