/*
 * View model for a dialog that asks for a name for an object and closes the window with a true or
 * false dialog result. The constructor builds the cancel and save commands and registers any extra
 * validation attributes on ObjectName. It then trims a pre-populated name to the character limit,
 * stores the inputs those rules read by name, and validates the model. After that, each ObjectName
 * change re-validates, notifies the view and re-queries whether saving is allowed. Cancelling
 * clears the name before closing, so a caller that reads ObjectName afterwards gets an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilitiesLib.Extensions;
using System.ComponentModel.DataAnnotations;
using UserInterfaceLibrary.Localisation;
using System.Windows;
using System.Windows.Input;
using UtilitiesWindows;
using UserInterfaceLibrary.WindowServices;
using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.Dialog
{
    public class NameObjectDialogViewModel : ValidationViewModel
    {
        #region PRIVATE FIELDS

        string m_Title;
        string m_Header;
        /// <summary>
        /// Resource keys looked up in ErrorStrings for the duplicate-name and empty-name validation
        /// messages.
        /// </summary>
        const string s_NameAlreadyExistsResourceName = "INVALID_NAME";
        const string s_ValueCannotBeNullResourceName = "NAME_CANNOT_BE_EMPTY";
        string m_OriginalName;
        string m_ObjectName;
        bool m_AllowRename;
        readonly GenericCommand<Window> m_CloseWithoutSavingCommand;
        protected readonly GenericCommand<Window> m_SaveAndCloseCommand;

        #endregion

        #region PUBLIC PROPERTIES
      
        public ICommand CloseWithoutSavingCommand
        {
            get
            {
                return m_CloseWithoutSavingCommand;
            }
        }

        public ICommand SaveAndCloseCommand
        {
            get
            {
                return m_SaveAndCloseCommand;
            }
        }

        public string Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                m_Title = value;
                notifyPropertyChanged("Title");
            }
        }

        public string Header
        {
            get
            {
                return m_Header;
            }
            set
            {
                m_Header = value;
                notifyPropertyChanged("Header");
            }
        }
      
        public bool IsChangePossible
        {
            get
            {
                // False for a null or empty name. It is re-announced on every ObjectName change,
                // because it has no setter of its own.
                return m_ObjectName.NotNullOrEmpty();
            }
        }

        /// <summary>
        /// True only when a non-empty original name was passed to the constructor.
        /// </summary>
        public bool ShowOriginalName => m_OriginalName.NotNullOrEmpty();

        public bool AllowRename => m_AllowRename;

        public string OriginalName => m_OriginalName;

        public IEnumerable<string> InvalidNames { get; private set; }

        public string NameCaption { get; private set; }

        public string InvalidNameErrorMessage { get; private set; }

        /// <summary>
        /// The name is required only while AllowRename is true, with the message taken from
        /// ErrorStrings through the empty-name resource key.
        /// </summary>
        [ConditionalRequired("AllowRename", ErrorMessageResourceType = typeof(ErrorStrings), ErrorMessageResourceName = s_ValueCannotBeNullResourceName)]
        public string ObjectName
        {
            get
            {
                return m_ObjectName;
            }
            set
            {
                m_ObjectName = value;
                // The value is validated before the change notifications and before
                // CanExecuteChanged is raised, so CanSave is re-queried only after the new value
                // has been checked.
                ValidateProperty(value, "ObjectName");

                notifyPropertyChanged("ObjectName");
                notifyPropertyChanged("IsChangePossible");

                m_SaveAndCloseCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The default of int.MaxValue means a pre-populated name is never shortened.
        /// </summary>
        public int CharacterLimit { get; private set; } = int.MaxValue;
    
        #endregion

        #region CONSTRUCTORS

        public NameObjectDialogViewModel
            (string title, 
            string header, 
            string originalName = null, 
            IEnumerable<string> invalidStrings = null, 
            string invalidStringsErrorMessage = null, 
            bool ignoreCase = false, 
            IEnumerable<ValidationAttribute> additionalOnEditableNameValidation = null, 
            string prePopulatedName = null,
            string nameCaption = null,
            int characterLimit = int.MaxValue,
            bool allowRename = true):
            base(false)
        {
            Title = title;
            Header = header;

            m_CloseWithoutSavingCommand = new GenericCommand<Window>(win =>
                {
                    CloseWithoutSaving(win);
                }
            );

            m_SaveAndCloseCommand = new GenericCommand<Window>(
                win =>
                {
                    Close(win);
                },
                _ => CanSave());

            // A null or empty sequence registers nothing. Count() walks the sequence once just to
            // test for content.
            if (additionalOnEditableNameValidation != null && additionalOnEditableNameValidation.Count() > 0)
            {
                AddDynamicValidationAttribute("ObjectName", additionalOnEditableNameValidation);
            }

            if (invalidStrings != null && invalidStrings.Count() > 0)
            {
                // The rule finds the forbidden names and its custom message through the
                // InvalidNames and InvalidNameErrorMessage properties, named here. Both are
                // therefore assigned further down, before the model is validated.
                var unique = 
                    new VerifyUniqueStringAttribute(nameof(InvalidNames), false, nameof(InvalidNameErrorMessage), ignoreCase)
                    {
                        ErrorMessageResourceType = typeof(ErrorStrings),
                        ErrorMessageResourceName = s_NameAlreadyExistsResourceName
                    };

                AddDynamicValidationAttribute("ObjectName", unique);
            }

            NameCaption = nameCaption ?? UIStrings.NAME;

            CharacterLimit = characterLimit;

            m_OriginalName = originalName;

            m_AllowRename = allowRename;

            // The field is written directly, bypassing the setter, and is covered by the
            // whole-model validation below. For example, a limit of 5 turns "Project" into
            // "Proje", while null or a short enough name is kept as given.
            m_ObjectName = prePopulatedName == null || prePopulatedName.Length <= characterLimit ? prePopulatedName : prePopulatedName.Substring(0, characterLimit);

            InvalidNameErrorMessage = invalidStringsErrorMessage;

            InvalidNames = invalidStrings;

            // A null name is checked with ValidateModelSilently. Any supplied name, even one that
            // was shortened, goes through ValidateModel.
            if (m_ObjectName == null)
            {
                ValidateModelSilently();
            }
            else 
            {
                ValidateModel();
            }
           
            // The command is re-queried once the validation results exist, so the save button
            // starts in the right state.
            m_SaveAndCloseCommand.RaiseCanExecuteChanged();
        }

        #endregion
       
        #region PRIVATE METHODS

        private void CloseWithoutSaving(Window win)
        {
            // Assigning through the setter re-validates and notifies. With a null window, only the
            // name is cleared.
            ObjectName = string.Empty;
            if (win != null)
            {
                win.DialogResult = false;
                win.Close();
            }
        }

        private void Close(Window win)
        {
            // The entered name is left in place for the caller to read. The command offers this
            // only while CanSave() returns true.
            if (win != null)
            {
                win.DialogResult = true;
                win.Close();
            }
        }
        #endregion
    }
}
