/*
 * Shows prompts and save-file dialogs, running prompt work on the WPF UI thread. Information,
 * Warning and Error build a prompt with a localized title and pass it through one switch. One
 * branch prompts only while the main window is not minimized and otherwise returns the prompt's
 * default option. The other first restores and raises the window, then prompts. PromptForSaveFile
 * prepares the dialog's folder and name, returns null on cancel, and appends the default extension
 * when the chosen name lacks an extension the filter allows.
 */
namespace InTouch.App.Services.Shell.Notifications
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using InTouch.App.Prompts;
    using InTouch.App.ViewModels;
    using Microsoft.Win32;
    using IOPath = System.IO.Path;
    using Directory = System.IO.Directory;
    using Application = System.Windows.Application;
    using WindowState = System.Windows.WindowState;
    using Properties;

    public class PromptsService : IPromptsService
    {
        private readonly IPromptService _promptService;

        public PromptOption PromptWhenWindowOpened(Prompt prompt)
        {
            return JustPromptWhenOpened(prompt);
        }

        public PromptOption PromptAndOpen(Prompt prompt)
        {
            return EnsureOpenedAndPrompt(prompt);
        }

        public PromptOption Information(
            string message,
            bool onlyWhenOpened = true,
            PromptOption defaultOption = PromptOption.Ok,
            PromptOptionSet defaultOptionSet = PromptOptionSet.Ok)
        {
            return Prompt(Resources.Prompt_Information_Title, message, onlyWhenOpened, defaultOption, defaultOptionSet,
                PromptType.Information);
        }

        public PromptOption Warning(
            string message,
            bool onlyWhenOpened = true,
            PromptOption defaultOption = PromptOption.Ok,
            PromptOptionSet defaultOptionSet = PromptOptionSet.Ok)
        {
            return Prompt(Resources.Prompt_Warning_Title, message, onlyWhenOpened, defaultOption, defaultOptionSet,
                PromptType.Warning);
        }

        public PromptOption Error(string message, bool onlyWhenOpened = true,
            PromptOption defaultOption = PromptOption.Ok, PromptOptionSet defaultOptionSet = PromptOptionSet.Ok)
        {
            return Prompt(Resources.Prompt_Error_Title, message, onlyWhenOpened, defaultOption, defaultOptionSet,
                PromptType.Error);
        }

        public string PromptForSaveFile(FileNamePromptOptions options)
        {
            var dialog = SetupSaveFileDialog(options);
            var showDialog = ShowDialog(dialog);
            // ShowDialog returns false or null when the user cancels, and both lead to null here.
            if (showDialog != true)
            {
                return null;
            }

            return GetFixedFileName(dialog.FileName, options);
        }

        private static SaveFileDialog SetupSaveFileDialog(FileNamePromptOptions options)
        {
            // The folder comes from InitialDirectory, or else from the directory part of FileName,
            // and is created so the dialog can open in it. For example, FileName
            // C:\exports\report.csv with no InitialDirectory gives the folder C:\exports and the
            // dialog name report.csv. If no folder results, InitialDirectory is set to an empty
            // string.
            var initialDirectory = string.IsNullOrEmpty(options.InitialDirectory)
                ? string.IsNullOrEmpty(options.FileName) ? null : IOPath.GetDirectoryName(options.FileName)
                : options.InitialDirectory;
            if (!string.IsNullOrEmpty(initialDirectory))
            {
                Directory.CreateDirectory(initialDirectory);
            }

            var sfd = new SaveFileDialog
            {
                Title = options.Title,
                Filter = options.Filter,
                DefaultExt = options.DefaultExtension,
                InitialDirectory = Directory.Exists(initialDirectory) ? initialDirectory : string.Empty,
                FileName = string.IsNullOrEmpty(options.FileName) ? options.FileName : IOPath.GetFileName(options.FileName),
                FilterIndex = options.FilterIndex
            };
            return sfd;
        }

        private bool? ShowDialog(Microsoft.Win32.CommonDialog dialog)
        {
            return dialog.ShowDialog();
        }

        /// <summary>
        /// Example with Filter "Text|*.txt|All|*.*" and DefaultExtension "txt": "notes" has no
        /// extension and becomes "notes.txt", and "notes.md" is kept because *.* allows any
        /// extension. With only "Text|*.txt" as the filter, "notes.md" would become "notes.md.txt".
        /// </summary>
        protected virtual string GetFixedFileName(string fileName, FileNamePromptOptions options)
        {
            if (string.IsNullOrEmpty(options.Filter) || string.IsNullOrEmpty(options.DefaultExtension))
            {
                return fileName;
            }

            var chosedFileExtension = IOPath.GetExtension(fileName);
            if (string.IsNullOrEmpty(chosedFileExtension))
            {
                return AddDefaultFileExtension(fileName, options);
            }

            // Each match is one Name|Extension pair of the filter. The trailing bar is optional so
            // the last pair also matches, which means "Text|*.txt|All|*.*" yields the patterns
            // *.txt and *.*.
            var filterRegex = new Regex(@"(?<Name>[^|]*)\|(?<Extension>[^|]*)\|?");
            var filterItems = filterRegex.Matches(options.Filter);
            foreach (Match match in filterItems)
            {
                // Keeps only the text after the last dot of each ";"-separated pattern, so "*.txt"
                // becomes ".txt"; "*.*" matches any extension.
                var filterFileExtensions = match.Groups["Extension"].Value.Split(
                    new[] {";"}, StringSplitOptions.RemoveEmptyEntries).Select(pattern => "." + pattern.Split(
                    new[] {"."}, StringSplitOptions.RemoveEmptyEntries).Last());
                // The comparison is case-sensitive after trimming spaces around each pattern, so
                // ".TXT" does not match a *.txt pattern.
                if (filterFileExtensions.Any(filterFileExtension => chosedFileExtension == filterFileExtension.Trim() || filterFileExtension.Trim() == ".*"))
                {
                    return fileName;
                }
            }

            return AddDefaultFileExtension(fileName, options);
        }

        private static string AddDefaultFileExtension(string fileName, FileNamePromptOptions options)
        {
            // Only the text after the last dot of DefaultExtension is kept, so "txt" and ".txt"
            // both append ".txt".
            return fileName + "." + options.DefaultExtension
                .Split(new[] {"."}, StringSplitOptions.RemoveEmptyEntries)
                .Last();
        }

        /// <summary>
        /// A null MainWindow compares unequal to Minimized, so with no main window this counts as
        /// opened.
        /// </summary>
        private static bool IsWindowOpened =>
            Application.Current.MainWindow?.WindowState != WindowState.Minimized;

        public PromptsService(IPromptService promptService)
        {
            _promptService = promptService;
        }

        private PromptOption Prompt(
            string title, string message, bool onlyWhenOpened, PromptOption defaultOption,
            PromptOptionSet defaultOptionSet, PromptType promptType)
        {
            var prompt = new Prompt(title, message)
            {
                Type = promptType,
                DefaultOption = defaultOption,
                Options = defaultOptionSet
            };
            return SwitchPrompt(onlyWhenOpened, prompt);
        }

        private PromptOption SwitchPrompt(bool onlyWhenOpened, Prompt prompt)
        {
            if (!onlyWhenOpened)
            {
                return EnsureOpenedAndPrompt(prompt);
            }

            return JustPromptWhenOpened(prompt);
        }

        private PromptOption JustPromptWhenOpened(Prompt prompt)
        {
            // Invoke runs both the check and the prompt synchronously on the UI thread. If there
            // is no dispatcher, the default option is returned without prompting.
            return Application.Current.Dispatcher?.Invoke(() => IsWindowOpened
                    ? _promptService.Prompt(prompt)
                    : prompt.DefaultOption
            ) ?? prompt.DefaultOption;
        }

        private PromptOption EnsureOpenedAndPrompt(Prompt prompt)
        {
            // The window is restored and raised in one dispatcher call and prompted in a second.
            // With no dispatcher nothing is shown, and Ok is returned instead of the prompt's
            // default option.
            Application.Current.Dispatcher?.Invoke(() => EnsureWindowIsOpen());
            return Application.Current.Dispatcher?.Invoke(() => _promptService.Prompt(prompt)) ?? PromptOption.Ok;
        }

        private static void EnsureWindowIsOpen()
        {
            var mainWindow = Application.Current.MainWindow;
            // With no main window, nothing is restored here and the caller still goes on to
            // prompt.
            if (mainWindow == null)
            {
                return;
            }

            if (mainWindow.WindowState == WindowState.Minimized)
            {
                mainWindow.WindowState = WindowState.Normal;
            }

            // Setting Topmost on and then off raises the window above others without leaving it
            // pinned on top.
            mainWindow.Topmost = true;
            mainWindow.Topmost = false;
        }
    }
}
