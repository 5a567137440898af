/*
 * Shows an open-file dialog filtered to the laser file types listed in LaserFileAttributes, and
 * returns the chosen path, or null when the dialog is not confirmed.
 */
using Microsoft.Win32;
using PointsLib.FileTypes;
using System.Linq;

namespace UserInterfaceLibrary.Dialog
{
    public static class PointImportDialogFactory
    {
        #region PUBLIC METHODS

        public static string OpenLaserPointImportDialog()
        {
            var openFileDialog = new OpenFileDialog();

            openFileDialog.DefaultExt = ".rxp";

            // Each entry adds a "name(*ext)|*ext|" pair, and the trailing bar is trimmed off. For
            // example, entries X with .a and Y with .b give "X(*.a)|*.a|Y(*.b)|*.b".
            openFileDialog.Filter = 
                PointsLib.FileTypes.LaserFile.LaserFileAttributes.
                    Aggregate(string.Empty,(str, lfa) => str + $"{lfa.FileTypeName}(*{lfa.Extension})|*{lfa.Extension}|").TrimEnd('|');
            
            var result = openFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool, and only true counts as a selection.
            if (result == true)
            {
                return openFileDialog.FileName;
            }

            return null;
        }

        #endregion
    }
}
