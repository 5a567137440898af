/*
 * Handles a dialog that asks for a new probe-setting name and reports whether the user confirmed
 * it. Setting `NewSettingName` validates at once and records errors through
 * `INotifyDataErrorInfo`, so the view can flag the field while typing. `SaveNewSetting` validates
 * again. On failure it prompts with the first stored error, and on success it sets
 * `OperationSuccess` and closes. Callers read `OperationSuccess` and `NewSettingName` after the
 * dialog closes.
 */
namespace GarroDex.Presentation.ViewModels.Probe
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using Core.ViewModels;

    using DataModels.Prompts;

    using Interfaces;

    using Properties;

    using Services;

    public class PickLlpSettingNameViewModel : DialogViewModelBase, IPickLlpSettingName, INotifyDataErrorInfo
    {
        #region IncludeValidateError

        /// <summary>
        /// Errors keyed by property name. A key is present only while that property has at least
        /// one error, and `HasErrors` relies on this.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _propertiesValidationErrors =
            new Dictionary<string, ICollection<string>>();
        private string _newSettingName;
        private readonly IPromptManager _promptManager;
        #endregion

        public string NewSettingName
        {
            get { return _newSettingName; }
            set
            {
                _newSettingName = value;
                // Validates on every assignment. `CallerMemberName` supplies "NewSettingName"
                // here, so errors are stored under the bound property's name.
                ValidateNewSettingName(value);
            }
        }
        public bool OperationSuccess { get; set; }

        #region Constructor
        public PickLlpSettingNameViewModel(IPromptManager promptManager)
        {
            _promptManager = promptManager;
            Title = Resources.PickLlpSettingNameTitle;
        }
        #endregion

        #region Command
        public void CancelNewSetting()
        {
            OperationSuccess = false;
            Close();
        }

        public void SaveNewSetting()
        {
            // Re-validates in case the field was never edited, for example a null name is rejected
            // here. Validation stores the errors that `GetErrors` reads back next.
            if (!ValidateNewSettingName(NewSettingName, "NewSettingName"))
            {
                // The cast holds because validation stores a `List<string>`. The list is non-empty
                // whenever validation fails.
                var errors = (List<string>)GetErrors("NewSettingName");
                _promptManager.ShowPrompt(new Prompt(errors.First(), PromptCategory.Error));
            }
            else
            {
                OperationSuccess = true;
                Close();
            }
        }
        #endregion

        #region Function
        private bool ValidateNewSettingName(string newValue, [CallerMemberName] string propertyName = null)
        {
            ICollection<string> errors = new List<string>();

            // Null or empty gives only the empty-name error. The length rule is checked only for
            // non-empty input, so at most one error is recorded.
            if (string.IsNullOrEmpty(newValue))
            {
                errors.Add(Resources.PickLlpSettingNameErrorCanNotBeEmpty);
            }
            else if (newValue.Length > 20)
            {
                errors.Add(Resources.PickLlpSettingNameErrorTooLong);
            }

            if (errors.Count > 0)
            {
                _propertiesValidationErrors[propertyName] = errors;
                RaiseErrorsChanged(propertyName);
                return false;
            }

            // Clears a stale entry only when one exists, so a valid edit with no prior error
            // raises no `ErrorsChanged`.
            if (_propertiesValidationErrors.ContainsKey(propertyName))
            {
                _propertiesValidationErrors.Remove(propertyName);
                RaiseErrorsChanged(propertyName);
            }

            return true;
        }

        public event System.EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));

            // `HasErrors` is computed from the dictionary, so it is re-raised whenever errors are
            // added or removed.
            NotifyOfPropertyChange(() => HasErrors);
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // Returns null, not an empty sequence, for a null or empty name or a property with no
            // recorded errors.
            if (string.IsNullOrEmpty(propertyName)
                || !_propertiesValidationErrors.ContainsKey(propertyName))
                return null;

            return _propertiesValidationErrors[propertyName];
        }

        public bool HasErrors
        {
            get { return _propertiesValidationErrors.Count > 0; }
        }
        #endregion
    }
}
