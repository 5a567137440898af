/*
 * Backs a dialog where the user ticks strings from a list, may rename each ticked entry and pick
 * values in extra combo-box columns, then confirms. Each input string becomes an Option that calls
 * UpdateUI whenever its selection or editable name changes. UpdateUI gives every selected option
 * the names it must not take, which are the fixed invalid strings plus the other selected names.
 * That re-runs each option's uniqueness validation, and UpdateUI then raises notifications for the
 * derived properties. OK stores the selected rows as SelectedOptions and closes the window. Cancel
 * closes it and leaves SelectedOptions null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using UserInterfaceLibrary.CustomWPFProperties;
using UserInterfaceLibrary.Localisation;
using UserInterfaceLibrary.MVVMComponents;
using UserInterfaceLibrary.Properties;
using UtilitiesWindows;
using UtilitiesLib.Extensions;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace UserInterfaceLibrary.WindowServices
{
    class MultiStringSelectionDialogViewModel : ViewModel
    {
        private string m_Title;
        private string m_Header;
        private List<Option> m_Options;
        /// <summary>
        /// Closed by both the OK and the Cancel command.
        /// </summary>
        private MultiStringSelectionDialog m_Window;
        /// <summary>
        /// Names that no selected option may take, whatever else is selected; may be null.
        /// </summary>
        private IEnumerable<string> m_InvalidStrings;

        public ICommand OkCommand { get; private set; }
        public ICommand SelectAllCommand { get; private set; }
        public ICommand DeselectAllCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public string Title
        {
            get => this.m_Title;
            set
            {
                this.m_Title = value;
                this.notifyPropertyChanged("Title");
            }
        }
        public string Header
        {
            get => this.m_Header;
            set
            {
                this.m_Header = value;
                this.notifyPropertyChanged("Header");
            }
        }
        public List<Option> Options
        {
            get => this.m_Options;
            set
            {
                this.m_Options = value;
                this.notifyPropertyChanged("Options");
            }
        }
        /// <summary>
        /// False when the option list is empty.
        /// </summary>
        public bool AreAnyItemsSelected => this.Options.Any(x => x.Selected);

        public ComboBoxDefinitions AdditionalComboBoxColumns { get; set; }

        /// <summary>
        /// Errors on unselected options are ignored. For example, two selected rows both named "A"
        /// flag each other, so CanSave stays false until one is renamed or unticked.
        /// </summary>
        public bool CanSave => this.AreAnyItemsSelected && this.Options.All(x => !x.Selected || !x.HasErrors);
        /// <summary>
        /// Also false for an empty list, because All over no items is true.
        /// </summary>
        public bool CanSelectAll => !this.Options.All(x => x.Selected);
        public bool CanDeselectAll => this.AreAnyItemsSelected;
        /// <summary>
        /// Fills the localised format with the selected count, then the total; with 2 of 5 ticked
        /// it gets 2 and 5.
        /// </summary>
        public string NumberSelectedLabel => string.Format(UIStrings.X_OF_Y_SELECTED, this.Options.Where(x => x.Selected).Count(), this.Options.Count());
        public IEnumerable<MultiStringSelectionResult> SelectedOptions { get; private set; }

        internal MultiStringSelectionDialogViewModel(string title,
            string header,
            IEnumerable<string> options,
            MultiStringSelectionDialog window,
            IEnumerable<string> invalidStrings = null,
            string errorMessage = null,
            bool ignoreCase = false,
            IEnumerable<ValidationAttribute> additionalOnEditableNameValidation = null,
            IEnumerable<ComboBoxDefinition> additionalComboBoxes = null) : base(false)
        {
            Title = title;
            Header = header;
            this.m_InvalidStrings = invalidStrings;
            // A null argument counts as no extra columns.
            IEnumerable<ComboBoxDefinition> coalescedAdditionalComboBoxes = additionalComboBoxes ?? [];
            this.AdditionalComboBoxColumns = new ComboBoxDefinitions()
            {
                Definitions = coalescedAdditionalComboBoxes?.ToObservableCollection()
            };
            // The index is the string's position in the input, kept as Index so GetInvalidStrings
            // can leave an option out of its own check.
            this.Options = options.Select((x, index) =>
            {
                // IgnoreCase goes to the constructor because the uniqueness attribute is built
                // there, before the initializer runs. OnSelectionChanged is assigned after
                // EditableName and Selected, so those first assignments fire no callback. That
                // matters because UpdateUI reads m_Options, which is still null until this ToList
                // finishes.
                Option option = new(additionalOnEditableNameValidation, ignoreCase) 
                {
                    IgnoreCase = ignoreCase,
                    Name = x,
                    EditableName = x,
                    Selected = false, 
                    Index = index,
                    OnSelectionChanged = () =>
                    {
                        this.UpdateUI();
                    },
                    CustomErrorMessage = errorMessage,
                    ComboBoxes = coalescedAdditionalComboBoxes.Select(list => list.Copy()).ToObservableCollection()
                };
                return option;
            }).ToList();
            this.m_Window = window;
            this.SelectAllCommand = new GenericCommand(() => this.SelectAll());
            this.DeselectAllCommand = new GenericCommand(() => this.DeselectAll());
            this.OkCommand = new GenericCommand(() => this.SaveAndClose());
            this.CancelCommand = new GenericCommand(() => this.Close());
        }

        /// <summary>
        /// Returns the fixed invalid strings plus the names of other selected options, leaving out
        /// the option at excludeIndex so it is not flagged against itself. Returns null if options
        /// is null, and a null invalidStrings counts as empty; for example, two selected rows both
        /// named "A" each see the other's "A".
        /// </summary>
        private IEnumerable<string> GetInvalidStrings(IEnumerable<string> invalidStrings, IEnumerable<Option> options, int excludeIndex)
        {
            if (options != null)
            {
                return (invalidStrings ?? Enumerable.Empty<string>()).Concat(options.Where(x => x.Selected && x.Index != excludeIndex).Select(x => x.EditableName));
            }
            return null;
        }

        private void SelectAll()
        {
            // Each Selected assignment fires the option's callback, so N options run UpdateUI N
            // times before this extra notification.
            this.Options.ForEach(x => x.Selected = true);
            this.notifyPropertyChanged("Options");
        }

        private void DeselectAll()
        {
            this.Options.ForEach(x => x.Selected = false);
            this.notifyPropertyChanged("Options");
        }

        private void Close()
        {
            // SelectedOptions stays null, because only SaveAndClose assigns it.
            this.m_Window.Close();
        }

        private void SaveAndClose()
        {
            // The query is deferred, so each enumeration builds new results from the options'
            // state at that time.
            this.SelectedOptions = this.m_Options.Where(x => x.Selected).Select(x => new MultiStringSelectionResult(x));
            this.m_Window.Close();
        }

        private void UpdateInvalidNames()
        {
            // Unselected options get null, so their names are validated against no forbidden list.
            // With "A", "A", "B" and the first two ticked, each of the first two receives the
            // other's "A".
            this.m_Options.ForEach(x =>
            {
                if (x.Selected)
                    x.InvalidNames = this.GetInvalidStrings(this.m_InvalidStrings, this.m_Options, x.Index);
                else
                    x.InvalidNames = null;
            });
        }

        /// <summary>
        /// Refreshes the computed properties based on the properties that were updated
        /// </summary>
        private void UpdateUI()
        {
            // Forbidden names are refreshed first, so CanSave is notified only after the options
            // have been re-validated against them.
            this.UpdateInvalidNames();
            this.notifyPropertyChanged("Options");
            this.notifyPropertyChanged("CanSave");
            this.notifyPropertyChanged("CanSelectAll");
            this.notifyPropertyChanged("CanDeselectAll");
            this.notifyPropertyChanged("NumberSelectedLabel");
            this.notifyPropertyChanged("AreAnyItemsSelected");
        }

        /// <summary>
        /// One row of the dialog. Its EditableName is validated by the Required attribute, by any
        /// extra attributes added at construction, and by a uniqueness attribute that works from
        /// InvalidNames.
        /// </summary>
        internal class Option : ValidationViewModel
        {
            public Action OnSelectionChanged { get; set; }
            public string CustomErrorMessage { get; set; }
            public bool IgnoreCase { get; set; }

            private const string s_NameAlreadyExistsResourceName = nameof(ErrorStrings.INVALID_NAME);
            private const string s_ValueCannotBeNullResourceName = nameof(ErrorStrings.NAME_CANNOT_BE_EMPTY);
            private bool m_Selected;
            private string m_EditableName;
            private IEnumerable<string> m_InvalidNames;
            private ObservableCollection<ComboBoxDefinition> m_ComboBoxes;
            public string Name { get; set; }

            /// <summary>
            /// An empty name fails with the NAME_CANNOT_BE_EMPTY message.
            /// </summary>
            [Required(ErrorMessageResourceType = typeof(ErrorStrings), ErrorMessageResourceName = s_ValueCannotBeNullResourceName)]
            public string EditableName
            {
                get => this.m_EditableName;
                set
                {
                    this.m_EditableName = value;
                    // Validates before the callback. UpdateUI then assigns new forbidden names to
                    // every selected row, which validates this name again.
                    this.ValidateProperty(value, nameof(EditableName));
                    this.OnSelectionChanged?.Invoke();
                    this.notifyPropertyChanged("EditableName");
                }
            }
            public int Index { get; set; }
            public IEnumerable<string> InvalidNames
            {
                get => this.m_InvalidNames;
                set
                {
                    this.m_InvalidNames = value;
                    // Re-validates the current name, because the uniqueness attribute is given the
                    // InvalidNames property name.
                    this.ValidateProperty(this.m_EditableName, nameof(EditableName));
                }
            }

            public bool Selected
            {
                get => this.m_Selected;
                set
                {
                    this.m_Selected = value;
                    // The callback runs before Selected is notified, so the derived properties are
                    // already refreshed when the view reacts.
                    this.OnSelectionChanged?.Invoke();
                    this.notifyPropertyChanged("Selected");
                }
            }
            public ObservableCollection<ComboBoxDefinition> ComboBoxes
            {
                get => this.m_ComboBoxes; 
                set => this.m_ComboBoxes = value;
            }

            /// <summary>
            /// Builds the uniqueness attribute with case-sensitive comparison.
            /// </summary>
            public Option(IEnumerable<ValidationAttribute> additionalOnEditableNameValidation = null): this(additionalOnEditableNameValidation, false)
            {
            }

            /// <summary>
            /// Sets IgnoreCase before the uniqueness attribute is built, so the attribute uses the
            /// given comparison.
            /// </summary>
            internal Option(IEnumerable<ValidationAttribute> additionalOnEditableNameValidation, bool ignoreCase): base(false)
            {
                this.IgnoreCase = ignoreCase;
                // Extra attributes are added only when the sequence has at least one item.
                if (additionalOnEditableNameValidation != null && additionalOnEditableNameValidation.Count() > 0)
                {
                    this.AddDynamicValidationAttribute(nameof(EditableName), additionalOnEditableNameValidation);
                }
                // The attribute is given the names of the InvalidNames and CustomErrorMessage
                // properties and the IgnoreCase value, with INVALID_NAME from ErrorStrings as its
                // resource message.
                VerifyUniqueStringAttribute verifyUniqueStringAttribute = new(nameof(InvalidNames),
                    false, 
                    nameof(CustomErrorMessage), 
                    this.IgnoreCase)
                {
                    ErrorMessageResourceType = typeof(ErrorStrings),
                    ErrorMessageResourceName = s_NameAlreadyExistsResourceName
                };
                this.AddDynamicValidationAttribute(nameof(EditableName), verifyUniqueStringAttribute);
            }
        }
    }

    /// <summary>
    /// One confirmed row of the dialog's result.
    /// </summary>
    public class MultiStringSelectionResult
    {
        public int Index { get; set; }

        public string Name { get; set; }

        public IEnumerable<(string OptionName, string SelectedOption)> ComboBoxSelections { get; set; }

        /// <summary>
        /// Index is the row's position in the input, and Name is the edited name, not the original.
        /// ComboBoxSelections is a deferred projection over the option's combo-box copies.
        /// </summary>
        internal MultiStringSelectionResult(MultiStringSelectionDialogViewModel.Option option)
        {
            this.Index = option.Index;
            this.Name = option.EditableName;
            this.ComboBoxSelections = option.ComboBoxes.Select(x => (x.OptionName, x.SelectedOption));
        }
    }
}
