namespace UserInterfaceLibrary.WindowServices
{
    /// <summary>
    /// The settings of a folder browser: whether it offers a new-folder button, and the folder it
    /// opens in (none: the dialog's own default).
    /// </summary>
    public class DirectoryDialogConfig
    {
        public bool ShowNewFolderButton { get; set; }

        public string StartFolder { get; set; }

        public DirectoryDialogConfig(bool showNewFolderButton) : this(showNewFolderButton, null)
        {
        }

        public DirectoryDialogConfig(bool showNewFolderButton, string startFolder)
        {
            ShowNewFolderButton = showNewFolderButton;
            StartFolder = startFolder;
        }

        public void Configure(System.Windows.Forms.FolderBrowserDialog dialog)
        {
            dialog.ShowNewFolderButton = ShowNewFolderButton;
            if (!string.IsNullOrEmpty(StartFolder))
            {
                dialog.SelectedPath = StartFolder;
            }
        }
    }
}
