namespace UserInterfaceLibrary.MVVMComponents
{
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;
    using Utilities.Extensions;

    /// <summary>
    /// Structure for holding error messages and severities in the MVVM model
    /// </summary>
    public class CustomErrorType
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="validationMessage">The string containing the error or validation message to use</param>
        /// <param name="severity">The sevity of the issue included</param>
        public CustomErrorType(string validationMessage, Severity severity)
        {
            this.ValidationMessage = validationMessage;
            this.Severity = severity;
        }

        /// <summary>
        /// Property containing the message regarding the issue indicated by the list entry
        /// </summary>
        public string ValidationMessage { get; private set; }

        /// <summary>
        /// Property containing the severity of the issue the the message indicates.
        /// </summary>
        public Severity Severity { get; private set; }
    }

    /// <summary>
    /// Base viewmodel class that handles a common MVVM pattern for validating objects
    /// </summary>
    public abstract class ValidationViewModel : ViewModel, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<CustomErrorType>> m_ValidationErrors = [];
        private readonly Dictionary<string, List<CustomErrorType>> m_ValidationSilentErrors = [];

        /// <summary>
        /// Attributes added at run time per property name, checked alongside the declared ones on
        /// every validation.
        /// </summary>
        private Dictionary<string, List<ValidationAttribute>> m_DynamicValidationAttributes = [];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logProperties">Whether any properties in this instance, which are annotated as loggable, should be logged</param>
        public ValidationViewModel(bool logProperties = false) : base(logProperties)
        {
        }

        /// <summary>
        /// Method to attempt to validate a property using its attributes, logs error if not valid.
        /// </summary>
        /// <param name="value">The value that the target property will be updated to when validation takes place.</param>
        /// <param name="propertyName">The property name that is being updated in the setter.</param>
        /// <returns>Whether the property value is valid</returns>
        protected bool ValidateProperty(object? value, [CallerMemberName] string propertyName = "")
        {
            return this.ValidateProperty(value, propertyName, m_ValidationErrors);
        }

        /// <summary>
        /// Method to attempt to validate a property using its attributes, does not log error if not valid.
        /// </summary>
        /// <param name="value">The value that the target property will be updated to when validation takes place.</param>
        /// <param name="propertyName">The property name that is being updated in the setter.</param>
        /// <returns>Whether the property value is valid</returns>
        protected bool ValidatePropertySilently(object? value, [CallerMemberName] string propertyName = "")
        {
            return this.ValidateProperty(value, propertyName, m_ValidationSilentErrors);
        }

        /// <summary>
        /// Both normal and silent errors for the property are cleared first, so a property holds
        /// errors in only one container after each call.
        /// </summary>
        private bool ValidateProperty(object? value, string propertyName, Dictionary<string, List<CustomErrorType>> errorContainer)
        {
            //Remove 'old' errors for the property, so they are not validated again
            if (m_ValidationErrors.ContainsKey(propertyName))
            {
                m_ValidationErrors.Remove(propertyName);
            }
            if (m_ValidationSilentErrors.ContainsKey(propertyName))
            {
                m_ValidationSilentErrors.Remove(propertyName);
            }

            //Establish the container for input validation results
            ICollection<ValidationResult> validationResults = new List<ValidationResult>();

            //Establish information about the property needing to be validated
            var context = new ValidationContext(this)
            {
                MemberName = propertyName
            };

            //Validate the property
            var propertyValid = Validator.TryValidateProperty(value, context, validationResults);

            //Validate using dynamic attributes if any were set for the property.
            if (m_DynamicValidationAttributes.ContainsKey(propertyName))
            {
                // The dynamic list is validated too; its results join the declared ones, and the
                // combined list decides validity.
                if(m_DynamicValidationAttributes?.Count > 0)
                {
                    _ = Validator.TryValidateValue(value, context, validationResults, m_DynamicValidationAttributes[propertyName]);
                }
            }

            //Handle the outcome of the validation
            if (validationResults.Count > 0)
            {
                // Both containers were cleared for this property above, so Add cannot collide with
                // an old key.
                errorContainer.Add(propertyName, []);
                foreach (var error in validationResults)
                {
                    errorContainer[propertyName].Add(new CustomErrorType(error.ErrorMessage, Severity.ERROR));
                }
            }

            // Raised even when the property was and stays valid, so bindings always refresh.
            this.RaiseErrorsChanged(propertyName);

            // Validity comes from the container, not from the validator's return value, so dynamic
            // failures count as well.
            return !errorContainer.ContainsKey(propertyName);
        }

        /// <summary>
        /// Method to attempt to validate a the complete model using its attributes and those of its properties, logs errors if not valid.
        /// </summary>
        /// <returns>Whether the entire object's state, represented by all of its property values, is valid</returns>
        protected bool ValidateModel()
        {
            return this.ValidateModel(m_ValidationErrors);
        }

        /// <summary>
        /// Method to attempt to validate a the complete model using its attributes and those of its properties, does not log errors if not valid.
        /// </summary>
        /// <returns>Whether the entire object's state, represented by all of its property values, is valid</returns>
        protected bool ValidateModelSilently()
        {
            return this.ValidateModel(m_ValidationSilentErrors);
        }

        private bool ValidateModel(Dictionary<string, List<CustomErrorType>> errorContainer)
        {
            // Properties with errors before clearing are recorded so they still get a change
            // notice once their errors are gone.
            var previousErrors = new List<string>();
            foreach (var pair in m_ValidationErrors)
            {
                if (!previousErrors.Contains(pair.Key))
                {
                    previousErrors.Add(pair.Key);
                }
            }    //Remove 'old' errors for the property, so they are not validated again
            m_ValidationErrors.Clear();
            m_ValidationSilentErrors.Clear();

            //Establish the container for the object validation results
            var validationResults = new List<ValidationResult>();

            //Establish information about the object needing to be validated
            var mainContext = new ValidationContext(this);

            //Validate...the main context
            var modelValid = Validator.TryValidateObject(this, mainContext, validationResults, true);

            //Validate using dynamic attributes if any were set for the property.
            if (m_DynamicValidationAttributes?.Count > 0)
            {
                foreach (var pair in m_DynamicValidationAttributes)
                {
                    // Each dynamic list is checked against the current value read by property
                    // name.
                    var context = new ValidationContext(this, mainContext, mainContext.Items)
                    {
                        MemberName = pair.Key
                    };
                    _ = Validator.TryValidateValue(context.GetPropertyValue(context.MemberName), context, validationResults, pair.Value);
                }
            }

            //Handle the validation errors
            foreach (var error in validationResults)
            {
                // The first member name picks the property the error is filed under; results
                // naming no member are filed under an empty name.
                var propertyName = error.MemberNames.FirstOrDefault() ?? string.Empty;
                if (errorContainer.ContainsKey(propertyName))
                {
                    errorContainer[propertyName].Add(new CustomErrorType(error.ErrorMessage, Severity.ERROR));
                }
                else
                {
                    errorContainer.Add(propertyName, [new CustomErrorType(error.ErrorMessage, Severity.ERROR)]);
                }
            }

            //Stretch the fields updated to include the previous error properties.
            foreach (var pair in m_ValidationErrors)
            {
                if (!previousErrors.Contains(pair.Key))
                {
                    previousErrors.Add(pair.Key);
                }
            }
            //Raise each FieldChanged Event for each field that has changed
            foreach (var propertyName in previousErrors)
            {
                this.RaiseErrorsChanged(propertyName);
            }

            // Only the chosen container decides the outcome; silent runs leave normal errors
            // empty.
            return errorContainer.Count <= 0;
        }

        /// <summary>
        /// Method to dynamically apply a validation attribute to a property, which will then be included in future validation events.
        /// </summary>
        /// <param name="propertyName">The name of the property the attribute should be applied to</param>
        /// <param name="validationAttribute">The validation attribute that should be applied</param>
        protected void AddDynamicValidationAttribute(string propertyName, ValidationAttribute validationAttribute)
        {
            if (validationAttribute != null)
            {
                if (!m_DynamicValidationAttributes.ContainsKey(propertyName))
                {
                    m_DynamicValidationAttributes.Add(propertyName, [validationAttribute]);
                }
                else
                {
                    m_DynamicValidationAttributes[propertyName].Add(validationAttribute);
                }
            }

        }

        /// <summary>
        /// Method to dynamically apply a validation attribute to a property, which will then be included in future validation events.
        /// </summary>
        /// <param name="propertyName">The name of the property the attributes should be applied to</param>
        /// <param name="validationAttributes">The validation attributes that should be applied</param>
        protected void AddDynamicValidationAttribute(string propertyName, IEnumerable<ValidationAttribute> validationAttributes)
        {
            // A null or empty list adds nothing and creates no entry for the property.
            if (validationAttributes != null && validationAttributes.Count() > 0)
            {
                if (!m_DynamicValidationAttributes.ContainsKey(propertyName))
                {
                    m_DynamicValidationAttributes.Add(propertyName, []);
                }
                m_DynamicValidationAttributes[propertyName].AddRange(validationAttributes);
            }
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            // HasErrors is announced with every per-property change so bindings to it stay
            // current.
            notifyPropertyChanged(nameof(HasErrors));
        }

        /// <summary>
        /// Method for determining whether a particular property has errors
        /// </summary>
        /// <param name="propertyName">The name of the property to check against the collection of errors</param>
        /// <returns>Whether any errors were logged for the provided property</returns>
        public bool HasErrorsProperty([CallerMemberName] string propertyName = "")
        {
            return m_ValidationErrors.ContainsKey(propertyName);
        }

        /// <summary>
        /// Method for determining whether a particular property has errors that are not reportable to outside listeners
        /// </summary>
        /// <param name="propertyName">The name of the property to check against the collection of silent errors</param>
        /// <returns>Whether any silent errors were logged for the provided property</returns>
        public bool HasSilentErrorsProperty([CallerMemberName] string propertyName = "")
        {
            return m_ValidationSilentErrors.ContainsKey(propertyName);
        }

        /// <summary>
        /// Property for determining if the model has any errors logged
        /// </summary>
        public bool HasErrors
        {
            get
            {
                // This counts properties with an entry, not errors of ERROR severity, so any entry
                // makes it true.
                int validationErrors = m_ValidationErrors.Select(x => x.Value.Where(y => y.Severity == Severity.ERROR)).Count();
                return (validationErrors > 0);
            }
        }

        /// <summary>
        /// Property for determining if the model has any silent errors logged
        /// </summary>
        public bool HasSilentErrors
        {
            get
            {
                int validationSilentErrors = m_ValidationSilentErrors.Select(x => x.Value.Where(y => y.Severity == Severity.ERROR)).Count();
                return (validationSilentErrors > 0);
            }
        }

        /// <summary>
        /// Method invoked when error state for a property is changed.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

        /// <summary>
        /// Method invoked when the UI binds to the property in order to get the errors for the property.
        /// </summary>
        /// <param name="propertyName">The property name to retrieve errors for.</param>
        /// <returns>Any validation errors for the target property</returns>
        public IEnumerable? GetErrors(string? propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !m_ValidationErrors.ContainsKey(propertyName))
            {
                // Null is returned for unknown or empty names, including the whole-object query
                // with an empty name.
                return null;
            }
            return m_ValidationErrors[propertyName];
        }

        /// <summary>
        /// Method to retrieve silent errors by property name.
        /// </summary>
        /// <param name="propertyName">The name of the property to check</param>
        /// <returns>Any validation errors that are not to be reported to the GUI</returns>
        public IEnumerable? GetSilentErrors(string? propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !m_ValidationSilentErrors.ContainsKey(propertyName))
            {
                return null;
            }
            return m_ValidationSilentErrors[propertyName];
        }

        /// <summary>
        /// Check that the model isn't dirty before trying to save.
        /// </summary>
        /// <returns>Whether the model is valid in its current state</returns>
        public virtual bool CanSave()
        {
            // Silent errors block saving too, even though they are never shown through GetErrors.
            return !this.HasErrors && !this.HasSilentErrors;
        }
    }
}
