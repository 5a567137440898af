using System;

namespace UserInterfaceLibrary.WindowServices
{
    /// <summary>
    /// Asks the user for a file and hands each chosen path to the action; cancelling does nothing.
    /// </summary>
    public class FilePathDialogService : IWindowDialogService
    {
        private readonly FileDialogConfig m_Config;
        private readonly Action<string> m_PathAction;

        public FilePathDialogService(FileDialogConfig config, Action<string> pathAction)
        {
            m_Config = config ?? throw new ArgumentNullException(nameof(config));
            m_PathAction = pathAction ?? throw new ArgumentNullException(nameof(pathAction));
        }

        public void ShowDialog()
        {
            using var dialog = new System.Windows.Forms.OpenFileDialog();
            m_Config.Configure(dialog);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (var fileName in dialog.FileNames)
                {
                    m_PathAction(fileName);
                }
            }
        }
    }
}
