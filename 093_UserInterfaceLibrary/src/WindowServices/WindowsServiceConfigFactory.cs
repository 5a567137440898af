using System;

namespace UserInterfaceLibrary.WindowServices;
public static class WindowsServiceConfigFactory
{
    public static FileDialogConfig CreateFileDialogConfig(bool checkFileExists, bool checkPathExists, bool multiSelect, string filter)
    {
        // Only the plain-string overload rejects null. The Func overload passes its delegate
        // through unchecked.
        if(filter == null)
            throw new ArgumentNullException(nameof(filter));

        return new FileDialogConfig(checkFileExists, checkPathExists, multiSelect, filter);
    }

    /// <summary>
    /// Creates a file dialog configuration. Unlike other overloads for this method, the filter for the file dialog can be set by a function to account for a changing filter.
    /// For example, if allowing the user to change file type on the file dialog.
    /// </summary>
    /// <param name="filter">A function which provides the filter for the file dialog. For example - <code>() => MyClass.GetMyStringFromSomewhere</code> </param>
    public static FileDialogConfig CreateFileDialogConfig(bool checkFileExists, bool checkPathExists, bool multiSelect, Func<string> filter)
    {
        // The filter function is kept rather than evaluated, so the filter can change between
        // uses.
        return new FileDialogConfig(checkFileExists, checkPathExists, multiSelect, filter);
    }

    public static DirectoryDialogConfig CreateDirectoryDialogConfig(bool show_new_folder)
    {
        return new DirectoryDialogConfig(show_new_folder);
    }

	public static DirectoryDialogConfig CreateDirectoryDialogConfig(bool showNewFolder, string startFolder)
	{
		return new DirectoryDialogConfig(showNewFolder, startFolder);
	}
}
