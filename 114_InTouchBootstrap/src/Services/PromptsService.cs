/*
 * Asks the user for a save location through the WPF save dialog and then normalizes the extension
 * of the chosen name. SetupSaveFileDialog picks and creates the starting folder and fills the
 * dialog from the options. GetFixedFileName then adds the default extension when the name has no
 * extension or has one that no filter pattern accepts. Cancelling yields null.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Microsoft.Win32;

namespace InTouch.Bootstrap.Services
{
    public class PromptsService : IPromptsService
    {
        public string PromptForSaveFile(FileNamePromptOptions options)
        {
            var saveDialog = SetupSaveFileDialog(options);

            // A null result counts as false, so closing or cancelling the dialog returns null
            // rather than a path.
            if (!ShowDialog(saveDialog).GetValueOrDefault())
            {
                return null;
            }

            return GetFixedFileName(saveDialog.FileName, options);
        }

        private static SaveFileDialog SetupSaveFileDialog(FileNamePromptOptions options)
        {
            // Example: with no InitialDirectory and FileName "C:\out\report.csv", the dialog opens
            // in C:\out (created first) and shows "report.csv". With neither set, the value stays
            // null and the dialog gets an empty directory.
            var initialDirectory = string.IsNullOrEmpty(options.InitialDirectory)
                                       ? string.IsNullOrEmpty(options.FileName)
                                             ? null
                                             : Path.GetDirectoryName(options.FileName)
                                       : options.InitialDirectory;

            if (!string.IsNullOrEmpty(initialDirectory))
            {
                Directory.CreateDirectory(initialDirectory);
            }

            var dialog = new SaveFileDialog
            {
                Title = options.Title,
                Filter = options.Filter,
                DefaultExt = options.DefaultExtension,
                InitialDirectory = Directory.Exists(initialDirectory) ? initialDirectory : string.Empty,
                FileName = string.IsNullOrEmpty(options.FileName) ? options.FileName : Path.GetFileName(options.FileName),
                FilterIndex = options.FilterIndex
            };
            return dialog;
        }

        private bool? ShowDialog(CommonDialog dialog)
        {
            return dialog.ShowDialog();
        }

        protected virtual string GetFixedFileName(string fileName, FileNamePromptOptions options)
        {
            // Without both a filter and a default extension there is nothing to compare against,
            // so the name is returned as typed.
            if (string.IsNullOrEmpty(options.Filter) || string.IsNullOrEmpty(options.DefaultExtension))
            {
                return fileName;
            }

            var extension = Path.GetExtension(fileName);

            if (string.IsNullOrEmpty(extension))
            {
                return AddDefaultFileExtension(fileName, options);
            }

            // Each match is one "Description|Patterns" pair of the filter string, and the trailing
            // bar is optional so the last pair also matches.
            var expression = new Regex(@"(?<Name>[^|]*)\|(?<Extension>[^|]*)\|?");

            foreach (Match match in expression.Matches(options.Filter))
            {
                // Each pattern of a list such as "*.a;*.b" is checked, and only its last
                // dot-separated piece counts, so "*.tar.gz" matches ".gz"; "*.*" matches any extension.
                foreach (var pattern in match.Groups["Extension"].Value.Split(new[] {";"}, StringSplitOptions.RemoveEmptyEntries))
                {
                    var matchExtension = "." + pattern.Split(new[] {"."}, StringSplitOptions.RemoveEmptyEntries).Last();
                    // The pattern is trimmed, but the comparison is case-sensitive. With filter
                    // "CSV|*.csv", "a.txt" finds no match and becomes "a.txt.csv" below.
                    if (extension == matchExtension.Trim() || matchExtension.Trim() == ".*")
                    {
                        return fileName;
                    }
                }
            }

            return AddDefaultFileExtension(fileName, options);
        }

        private static string AddDefaultFileExtension(string fileName, FileNamePromptOptions options)
        {
            // Only the last dot-separated piece is used, so DefaultExtension "csv" and ".csv" both
            // turn "report" into "report.csv".
            return fileName + "." + options.DefaultExtension.Split(new[] {"."}, StringSplitOptions.RemoveEmptyEntries).Last();
        }
    }
}
