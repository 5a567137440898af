/*
 * Extends the name dialog's view model with a required coordinate system choice. The options
 * always start with the localised undefined entry, which is also the initial selection, so the
 * StringNotEqualTo rule fails until a real system is picked. Each change to the selection
 * revalidates the model and re-queries the inherited save command.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

using UserInterfaceLibrary.Localisation;
using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// ViewModel to be used in the <see cref="NameObjectAndSelectCoordinateSystemDialogView"/> class.
    /// </summary>
    public class NameObjectAndSelectCoordinateSystemDialogViewModel
         : NameObjectDialogViewModel
    {
        private string Undefined { get { return UIStrings.UNDEFINED; } }

        public string UndefinedSelectedError { get { return ErrorStrings.A_COORDINATE_SYSTEM_MUST_BE_SELECTED; } }

        private string m_SelectedCoordinateSystem;

        public IEnumerable<string> CoordinateSystemOptions { get; set; }

        [StringNotEqualTo(nameof(Undefined), nameof(UndefinedSelectedError))]
        public string SelectedCoordinateSystem
        {
            get { return m_SelectedCoordinateSystem; }
            // m_SaveAndCloseCommand is not declared here. The base constructor runs before this
            // constructor's body sets the selection, so the command must exist by then.
            set { m_SelectedCoordinateSystem = value; notifyPropertyChanged(nameof(SelectedCoordinateSystem)); ValidateModel(); m_SaveAndCloseCommand.RaiseCanExecuteChanged(); }
        }

        /// <inheritdoc />
        public NameObjectAndSelectCoordinateSystemDialogViewModel(string title, string header, IEnumerable<string> coordinateSystemOptions,
                                                                    string? originalName = null, IEnumerable<string>? invalidStrings = null, string? invalidStringsErrorMessage = null,
                                                                    bool ignoreCase = false, IEnumerable<ValidationAttribute>? additionalOnEditableNameValidation = null, string? prePopulatedName = null,
                                                                    string? nameCaption = null, int characterLimit = int.MaxValue, bool allowRename = true)
            : base(title, header, originalName, invalidStrings, invalidStringsErrorMessage, ignoreCase, additionalOnEditableNameValidation, prePopulatedName, nameCaption, characterLimit, allowRename)
        {
            // Concat rejects a null coordinateSystemOptions at once with ArgumentNullException.
            // Otherwise it is lazy: each read of CoordinateSystemOptions enumerates the caller's
            // sequence again. Example: {"WGS84"} becomes {Undefined, "WGS84"}.
            CoordinateSystemOptions = new List<string> { Undefined }.Concat(coordinateSystemOptions);
            SelectedCoordinateSystem = Undefined;
        }
    }
}
