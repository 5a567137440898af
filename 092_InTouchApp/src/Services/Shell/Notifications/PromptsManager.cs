/*
 * Shows prompts through IPromptService and save-file dialogs. A prompt either appears only while
 * the main window is open, otherwise returning its DefaultOption unasked, or first restores and
 * raises the window and then prompts. Both routes run on the UI thread through
 * Application.Current.Dispatcher and block until they finish. PromptForSaveFile prepares a
 * SaveFileDialog and returns null on cancel. When the chosen name lacks an extension allowed by
 * the filter, it appends the default extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

using InTouch.App.Prompts;
using InTouch.App.Properties;
using InTouch.App.ViewModels;

using Microsoft.Win32;


namespace InTouch.App.Services.Shell.Notifications
{
    public class PromptsManager(IPromptService promptService) : IPromptsManager
    {
        /// <summary>
        /// A missing main window counts as open; only Minimized counts as closed.
        /// </summary>
        private static bool IsWindowOpened
        {
            get
            {
                var window = Application.Current.MainWindow;
                if (window == null) return true;
                return window.WindowState != WindowState.Minimized;
            }
        }

        public PromptOption PromptWhenWindowOpened(Prompt prompt) => JustPromptWhenOpened(prompt);

        public PromptOption PromptAndOpen(Prompt prompt) => EnsureOpenedAndPrompt(prompt);

        /// <summary>
        /// These helpers default to onlyWhenOpened, so while the window is minimized they return
        /// Cancel without asking.
        /// </summary>
        public PromptOption Information(string message, bool onlyWhenOpened = true, PromptOption defaultOption = PromptOption.Cancel, PromptOptionSet defaultOptionSet = PromptOptionSet.Ok) =>
            Prompt(Resources.Prompt_Information_Title, message, onlyWhenOpened, defaultOption, defaultOptionSet, PromptType.Information);

        public PromptOption Warning(string message, bool onlyWhenOpened = true, PromptOption defaultOption = PromptOption.Cancel, PromptOptionSet defaultOptionSet = PromptOptionSet.Ok) =>
            Prompt(Resources.Prompt_Warning_Title, message, onlyWhenOpened, defaultOption, defaultOptionSet, PromptType.Warning);

        public PromptOption Error(string message, bool onlyWhenOpened = true, PromptOption defaultOption = PromptOption.Cancel, PromptOptionSet defaultOptionSet = PromptOptionSet.Ok) =>
            Prompt(Resources.Prompt_Error_Title, message, onlyWhenOpened, defaultOption, defaultOptionSet, PromptType.Error);

        public string? PromptForSaveFile(FileNamePromptOptions options)
        {
            var dialog = SetupSaveFileDialog(options);
            // A null dialog result counts as false, so it also yields null.
            if (!ShowDialog(dialog).GetValueOrDefault())
            {
                return null;
            }

            return GetFixedFileName(dialog.FileName, options);
        }

        private static SaveFileDialog SetupSaveFileDialog(FileNamePromptOptions options)
        {
            // InitialDirectory wins when it is set; otherwise the folder comes from FileName,
            // otherwise null. For example, FileName "C:\out\report.csv" with no InitialDirectory
            // gives "C:\out".
            string? initialDirectory = string.IsNullOrEmpty(options.InitialDirectory) ? string.IsNullOrEmpty(options.FileName) ? null : Path.GetDirectoryName(options.FileName) : options.InitialDirectory;
            // CreateDirectory does nothing for a folder that already exists. A folder that could
            // not be made fails the Exists check below, and the dialog gets an empty
            // InitialDirectory.
            if (!string.IsNullOrEmpty(initialDirectory))
                Directory.CreateDirectory(initialDirectory); // That line must help to reduce occasional exception if directory doesn't exists

            return new SaveFileDialog
            {
                Title = options.Title,
                Filter = options.Filter,
                DefaultExt = options.DefaultExtension,
                InitialDirectory = Directory.Exists(initialDirectory) ? initialDirectory : string.Empty,
                FileName = (string.IsNullOrEmpty(options.FileName) ? options.FileName : Path.GetFileName(options.FileName))!,
                FilterIndex = options.FilterIndex
            };
        }

        private bool? ShowDialog(Microsoft.Win32.CommonDialog dialog) => dialog.ShowDialog();

        protected virtual string GetFixedFileName(string fileName, FileNamePromptOptions options)
        {
            // Without both a filter and a default extension, the chosen name is returned
            // unchanged.
            if (string.IsNullOrEmpty(options.Filter) || string.IsNullOrEmpty(options.DefaultExtension))
            {
                return fileName;
            }

            string? extension = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(extension))
            {
                return AddDefaultFileExtension(fileName, options);
            }

            // Each match is one "name|patterns" pair. "Text|*.txt|All|*.*" yields two matches,
            // with patterns "*.txt" and "*.*".
            var mask = new Regex(@"(?<Name>[^|]*)\|(?<Extension>[^|]*)\|?");
            foreach (Match match in mask.Matches(options.Filter))
            {
                // Only the text after the last dot of each pattern counts; for example "Text
                // files|*.txt" gives ".txt". A pattern list such as "*.a;*.b" gives ".a" and ".b", and
                // "*.*" matches any extension.
                var extensionsFromMask = match.Groups["Extension"].Value.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(pattern => "." + pattern.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries).Last());
                // The comparison is case-sensitive and the extension keeps its dot. "report.TXT"
                // against "*.txt" does not match, so it becomes "report.TXT.txt".
                if (extensionsFromMask.Any(extensionFromMask => extension == extensionFromMask.Trim() || extensionFromMask.Trim() == ".*"))
                {
                    return fileName;
                }
            }

            // No pattern matched. For example, "data.bin" with filter "Text|*.txt" and default
            // "txt" becomes "data.bin.txt".
            return AddDefaultFileExtension(fileName, options);
        }

        /// <summary>
        /// Only the part after the last dot of the default is used, so "txt" and ".txt" both give
        /// "name.txt".
        /// </summary>
        private static string AddDefaultFileExtension(string fileName, FileNamePromptOptions options) => $"{fileName}.{options.DefaultExtension.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries).Last()}";

        private PromptOption Prompt(string title, string message, bool onlyWhenOpened, PromptOption defaultOption, PromptOptionSet defaultOptionSet, PromptType promptType)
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

        /// <summary>
        /// When there is no dispatcher, or the window is minimized, the prompt's own DefaultOption
        /// is returned.
        /// </summary>
        private PromptOption JustPromptWhenOpened(Prompt prompt) => Application.Current.Dispatcher?.Invoke(() => IsWindowOpened
            ? promptService.Prompt(prompt)
            : prompt.DefaultOption) ?? prompt.DefaultOption;

        /// <summary>
        /// The window is restored in one dispatcher call and prompted in a second. Without a
        /// dispatcher the result is Cancel, whatever the prompt's DefaultOption.
        /// </summary>
        private PromptOption EnsureOpenedAndPrompt(Prompt prompt)
        {
            Application.Current.Dispatcher?.Invoke(EnsureWindowIsOpen);
            return Application.Current.Dispatcher?.Invoke(() => promptService.Prompt(prompt)) ?? PromptOption.Cancel;
        }

        /// <summary>
        /// With no main window the prompt still runs, just without restoring. Setting Topmost and
        /// then clearing it raises the window to the front without pinning it above other windows.
        /// </summary>
        private static void EnsureWindowIsOpen()
        {
            var window = Application.Current.MainWindow;
            if (window == null) return;
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Topmost = true; // Make sure prompts will be shown on front
            window.Topmost = false;
        }
    }
}
