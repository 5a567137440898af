/*
 * Prompts the user in one modal window for an object name and a choice among the given coordinate
 * systems, then exposes the outcome through Result, ObjectName and SelectedCoordinateSystem.
 * Validation settings, prefilled name, caption, length limit and AllowRename are plain properties
 * read when ShowDialog builds the view model, so they must be set before the call. Each call
 * builds a new view and view model.
 */
using System.Collections.Generic;
using UserInterfaceLibrary.Dialog;
using UtilitiesLib.Extensions;
using System.ComponentModel.DataAnnotations;

namespace UserInterfaceLibrary.WindowServices;

public class NameObjectWithCoordinateSystemDialog : IWindowDialogService
{
    private string m_Title;
    private string m_Header;
    private string m_OriginalName;
    private IEnumerable<string> m_CoordinateSystemOptions;

    public bool Result { get; private set; }

    public string ObjectName { get; private set; }
    public string SelectedCoordinateSystem { get; private set; }
    public bool IgnoreCase { get; set; }
    public IEnumerable<ValidationAttribute> AdditionalOnEditableNameValidation { get; set; }
    public IEnumerable<string> InvalidStrings { get; set; }
    public string InvalidStringsErrorMessage { get; set; }

    public string PrePopulatedName { get; set; } = string.Empty;
    public string NameCaption { get; set; } = string.Empty;
    public int CharacterLimit { get; set; } = int.MaxValue;
    public bool AllowRename { get; set; } = true;

    internal NameObjectWithCoordinateSystemDialog(string title, string header, IEnumerable<string> coordinateSystemOptions, string originalName = null)
    {
        m_Title = title;
        m_Header = header;
        m_OriginalName = originalName;
        m_CoordinateSystemOptions = coordinateSystemOptions;
        // ObjectName starts empty so it is never null, while SelectedCoordinateSystem stays null
        // until an accepted dialog sets it.
        ObjectName = string.Empty;
    }

    public void ShowDialog()
    {
        NameObjectAndSelectCoordinateSystemDialogView theView =
                new NameObjectAndSelectCoordinateSystemDialogView();

        NameObjectAndSelectCoordinateSystemDialogViewModel theViewModel =
            new NameObjectAndSelectCoordinateSystemDialogViewModel(m_Title, m_Header, m_CoordinateSystemOptions, m_OriginalName,
                                                                   InvalidStrings, InvalidStringsErrorMessage, IgnoreCase,
                                                                   AdditionalOnEditableNameValidation, PrePopulatedName, NameCaption, 
                                                                   CharacterLimit, AllowRename);

        theView.DataContext = theViewModel;

        Result = theView.ShowDialog().GetValueOrDefault(); // window.DialogResult is a bool? so when it is not defined we need to default to false.

        // On an accepted dialog the coordinate system is always taken, even when the name was left
        // empty. The name is taken only when non-empty, so an empty entry keeps the previous
        // ObjectName.
        if (Result)
        {
            if (theViewModel.ObjectName.NotNullOrEmpty())
            {
                ObjectName = theViewModel.ObjectName;
            }
            SelectedCoordinateSystem = theViewModel.SelectedCoordinateSystem;
        }
    }
}
