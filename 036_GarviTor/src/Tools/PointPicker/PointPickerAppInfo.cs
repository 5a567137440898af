using GarviTor.WPF;

namespace GarviTor.Tools.PointPicker;

/// <summary>
/// Names and titles for this tool; DialogueTitle is the caption of every message box shown by the
/// view model.
/// </summary>
public class PointPickerAppInfo : GarviTorWindowsAppInfo
{
    #region Overrides of GarviTorAppInfo

    /// <summary>
    /// App title
    /// For windows tools, this will be the name of the window. For consoles, this will be the console title
    /// </summary>
    public override string ApplicationScreenTitle => "Control Point Picker";

    /// <summary>
    /// Folder for internal file storage and exceptions etc
    /// </summary>
    public override string ApplicationFolderPaths => "Point Picker";

    /// <summary>
    /// Prefix added to exceptions. If exceptions are logged locally or passed by email, this helps to identify the tool
    /// At present it is populated with the ShortDescription
    /// </summary>
    public override string ExceptionLogPrefix => "Point Picker";

    /// <summary>
    /// Title for when messages / warnings are displayed to the user
    /// </summary>
    public override string DialogueTitle => "Point Picker Tool";

    #endregion
}
