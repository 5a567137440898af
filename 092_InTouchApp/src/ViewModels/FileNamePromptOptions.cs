using Microsoft.Win32;

namespace InTouch.App.ViewModels;

/// <summary>
/// These properties are defined in base class <see cref="FileDialog"/> and their
/// documentation can therefore be found there.
/// </summary>
public struct FileNamePromptOptions
{
    public bool MultiSelect;
    public string Title;
    public string Filter;
    public string DefaultExtension;
    public string InitialDirectory;
    /// <summary>
    /// FilterIndex follows FileDialog, which is one-based, so 1 selects the first entry in Filter.
    /// </summary>
    public int FilterIndex;

    /// <summary>
    /// Only used when a file name is provided as output, not as input.
    /// </summary>
    public string FileName;
}
