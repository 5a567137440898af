using UserInterfaceLibrary.Dialog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using UserInterfaceLibrary.CustomWPFProperties;

namespace UserInterfaceLibrary.WindowServices;

/// <summary>
/// The window and view model are built in the constructor. Calling ShowDialog a second time
/// builds a new Window instance and view model.
/// </summary>
public class MultiSelectionDialogService
{
    private MultiStringSelectionDialog m_Dialog;
    private Func<MultiStringSelectionDialog, MultiStringSelectionDialogViewModel> m_CreateViewModel;
    private bool m_Shown;
    public IEnumerable<MultiStringSelectionResult> Selections { get; private set; }

    /// <summary>
    /// A constructor which sets up the dialog service.
    /// </summary>
    /// <param name="title">The title of the dialog.</param>
    /// <param name="header">The header of the dialog.</param>
    /// <param name="options">The options to be displayed in the ListBox.</param>
    /// <param name="invalidStrings">Any strings which should not be input by the user.</param>
    /// <param name="errorMessage">The error message to be displayed below the box for input.
    /// This only shows if the inputted string is one of the invalid strings.</param>
    /// <param name="ignoreCase">Determines whether the case sensitivity should be ignored
    /// when determining if the string is invalid or not.</param>
    /// <param name="additionalOnEditableNameValidation">Any additional validation
    /// to occur when validating if the string is valid.</param>
    /// <param name="comboBoxes">A list of dropdown boxes which should appears on each row in the list.</param>
    public MultiSelectionDialogService(string title, string header, IEnumerable<string> options,
        IEnumerable<string> invalidStrings = null, string errorMessage = null,
        bool ignoreCase = false, IEnumerable<ValidationAttribute> additionalOnEditableNameValidation = null,
        IEnumerable<ComboBoxDefinition> comboBoxes = null)
    {
        m_CreateViewModel = dialog =>
            new MultiStringSelectionDialogViewModel(title, header, options,
            dialog, invalidStrings, errorMessage, ignoreCase, 
            additionalOnEditableNameValidation, comboBoxes);
        m_Dialog = new MultiStringSelectionDialog();
        MultiStringSelectionDialogViewModel theViewModel = m_CreateViewModel(m_Dialog);

        m_Dialog.DataContext = theViewModel;
    }

    /// <summary>
    /// Shows the dialog and gets the resulting selections from the dialog. 
    /// </summary>
    public void ShowDialog()
    {
        if (m_Shown)
        {
            m_Dialog = new MultiStringSelectionDialog();
            m_Dialog.DataContext = m_CreateViewModel(m_Dialog);
        }
        m_Shown = true;
        m_Dialog.ShowDialog();
        // Read whichever way the dialog closed. Cancel is not told apart here.
        Selections = ((MultiStringSelectionDialogViewModel)m_Dialog.DataContext).SelectedOptions;
    }
}
