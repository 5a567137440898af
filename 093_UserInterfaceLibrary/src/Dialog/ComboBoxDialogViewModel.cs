/*
 * Backs a dialog that asks the user to pick one string from a list, optionally headed by the
 * localised undefined entry. Setting SelectedOption raises change notification, revalidates the
 * model and then re-queries the save command, so the save button's enabled state follows CanSave
 * after every change. The view passes its window as the command parameter, and the two commands
 * close it with DialogResult true or false for the caller of ShowDialog to read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using UserInterfaceLibrary.Localisation;
using UserInterfaceLibrary.MVVMComponents;

using UtilitiesWindows;

namespace UserInterfaceLibrary.Dialog
{
    public class ComboBoxDialogViewModel
         : ValidationViewModel
    {
        private string m_SelectedOption;
        private string Undefined { get { return UIStrings.UNDEFINED; } }

        public string UndefinedSelectedError { get { return ErrorStrings.AN_OPTION_MUST_BE_SELECTED; } }

        public IEnumerable<string> Options { get; private set; }

        /// <summary>
        /// Both attribute arguments are property names rather than values, which is why the
        /// localised undefined text and its error message are exposed as properties here.
        /// </summary>
        [StringNotEqualTo(nameof(Undefined), nameof(UndefinedSelectedError))]
        public string SelectedOption
        {
            get { return m_SelectedOption; }
            // Validation runs before RaiseCanExecuteChanged so the save command re-evaluates
            // against the new errors. The setter is first called from the constructor, so
            // m_CloseAndSaveCommand must already exist at that point.
            set { m_SelectedOption = value; notifyPropertyChanged(nameof(SelectedOption)); ValidateModel(); m_CloseAndSaveCommand.RaiseCanExecuteChanged(); }
        }

        private string m_Header;

        public string Header
        {
            get { return m_Header; }
            set { m_Header = value;  notifyPropertyChanged("Header"); }
        }

        private string m_Label;

        public string Label
        {
            get { return m_Label; }
            set { m_Label = value; notifyPropertyChanged("Label"); }
        }

        private GenericCommand<Window> m_CloseAndSaveCommand;

        private GenericCommand<Window> m_CloseWithoutSavingCommand;

        public GenericCommand<Window> CloseWithoutSavingCommand { get { return m_CloseWithoutSavingCommand; } }
        public GenericCommand<Window> SaveAndCloseCommand { get { return m_CloseAndSaveCommand; } }

        ///<inheritdoc cref="ComboBoxDialogViewModel(string, string, IEnumerable{string}, bool)" />
        public ComboBoxDialogViewModel(string header, string label, IEnumerable<string> options)
            : this(header, label, options, false)
        {

        }

        /// <param name="header"><inheritdoc cref="NameObjectDialogViewModel(string, string, IEnumerable{string}?, string?, IEnumerable{string}?, string?, bool, IEnumerable{ValidationAttribute}?, string?, string?, int, bool)" path="/param[@name='header']/text()" /></param>
        /// <param name="label">The label to be used for the combo box.</param>
        /// <param name="options">The options to be displayed in the combo box.</param>
        /// <param name="includeUndefined">Whether or not the "undefined" option should be included.</param>
        public ComboBoxDialogViewModel(string header, string label, IEnumerable<string> options, bool includeUndefined)
                 : base(false)
        {
            m_CloseWithoutSavingCommand = new GenericCommand<Window>(
                (win) => CloseWithoutSaving(win));

            // Both commands are built before Options and SelectedOption are set, because the
            // SelectedOption setter calls RaiseCanExecuteChanged on this command.
            m_CloseAndSaveCommand = new GenericCommand<Window>(
                (win) => Close(win),
                (_) => CanSave());

            if (includeUndefined)
            {
                // Example: options {"A","B"} give Options {Undefined, "A", "B"} with Undefined
                // preselected, so validation fails until the user picks "A" or "B". Concat is
                // lazy, so the caller's sequence is re-enumerated each time Options is read.
                Options = new List<string> { Undefined }.Concat(options);
                SelectedOption = Undefined;
            }
            else
            {
                Options = options;
                // Without the undefined entry the first option is preselected. An empty sequence
                // gives a null selection.
                SelectedOption = Options.FirstOrDefault();
            }

            Header = header;
            Label = label;
        }

        /// <summary>
        /// A null window is ignored. DialogResult false makes ShowDialog return false.
        /// </summary>
        private void CloseWithoutSaving(Window win)
        {
            if (win != null)
            {
                win.DialogResult = false;
                win.Close();
            }
        }

        /// <summary>
        /// Same as CloseWithoutSaving but reports true, which is how callers tell a confirmed
        /// choice from a cancel.
        /// </summary>
        private void Close(Window win)
        {
            if (win != null)
            {
                win.DialogResult = true;
                win.Close();
            }
        }
    }
}
