using System;

namespace UserInterfaceLibrary.WindowServices
{
    /// <summary>
    /// Asks the user for a folder and hands the chosen path to the action; cancelling does nothing.
    /// </summary>
    public class DirectoryDialogService : IWindowDialogService
    {
        private readonly DirectoryDialogConfig m_Config;
        private readonly Action<string> m_PathAction;

        public DirectoryDialogService(DirectoryDialogConfig config, Action<string> pathAction)
        {
            m_Config = config ?? throw new ArgumentNullException(nameof(config));
            m_PathAction = pathAction ?? throw new ArgumentNullException(nameof(pathAction));
        }

        public void ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                m_Config.Configure(dialog);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    m_PathAction(dialog.SelectedPath);
                }
            }
        }
    }
}
