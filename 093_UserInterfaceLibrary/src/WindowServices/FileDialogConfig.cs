/*
 * Holds the settings copied onto a WinForms OpenFileDialog, with the filter given either as a
 * fixed string or as a function read on demand. The two filter forms exclude each other. Setting
 * Filter clears the function, and the private FilterAction setter clears the string.
 * m_UseFilterAction records which one GetFilter returns. Configure reads the filter through
 * GetFilter, so a function-based filter is evaluated each time a dialog is configured.
 */
using System;
using System.Windows.Forms;

namespace UserInterfaceLibrary.WindowServices
{
    public class FileDialogConfig
    {
        /// <summary>
        /// Chooses the filter source in GetFilter: true reads m_FilterAction, false reads m_Filter.
        /// </summary>
        private bool m_UseFilterAction = false;
        private string m_Filter = null;
        private Func<string> m_FilterAction = null;

        public bool CheckFileExists { get; set; }

        public bool CheckPathExists { get; set; }

        public bool Multiselect { get; set; }

        public string Filter
        {
            get
            {
                return this.GetFilter();
            }
            set
            {
                this.m_Filter = value;
                // Assigning a string drops any function, so later reads return this value instead
                // of calling the function.
                this.m_UseFilterAction = false;
                this.m_FilterAction = null;
            }
        }

        private Func<string> FilterAction
        {
            get
            {
                return this.m_FilterAction;
            }
            set
            {
                this.m_FilterAction = value;
                this.m_UseFilterAction = true;
                this.m_Filter = null;
            }
        }

        public FileDialogConfig(bool check_file_exists, bool check_path_exists, bool multiselect, string filter)
        {
            this.CheckFileExists = check_file_exists;
            this.CheckPathExists = check_path_exists;
            this.Multiselect = multiselect;
            this.m_Filter = filter ?? throw new ArgumentNullException("filter");
        }

        public FileDialogConfig(bool check_file_exists, bool check_path_exists, bool multiselect, Func<string> filter)
        {
            this.CheckFileExists = check_file_exists;
            this.CheckPathExists = check_path_exists;
            this.Multiselect = multiselect;
            // Goes through the private setter so that the flag switches GetFilter to calling the
            // function.
            this.FilterAction = filter ?? throw new ArgumentNullException("filter");
        }

        public void Configure(OpenFileDialog diaglog)
        {
            diaglog.CheckFileExists = this.CheckFileExists;
            diaglog.CheckPathExists = this.CheckPathExists;
            diaglog.Multiselect = this.Multiselect;
            diaglog.Filter = this.GetFilter();
        }

        private string GetFilter()
        {
            // The function is invoked on every read, so two reads can give different filters if
            // its result changes.
            return this.m_UseFilterAction ? this.FilterAction() : this.m_Filter;
        }
    }
}
