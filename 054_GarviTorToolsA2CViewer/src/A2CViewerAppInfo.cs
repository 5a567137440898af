/*
 * Supplies the fixed screen title, folder name, log prefix and dialogue title strings that App
 * passes to its base application.
 */
using GarviTor.WPF;


namespace GarviTor.Tools.A2CViewer
{
    public class A2CViewerAppInfo : GarviTorWindowsAppInfo
    {
        public override string ApplicationScreenTitle => "Adjust to Control Configuration";
        public override string ApplicationFolderPaths => "A2C Viewer";
        public override string ExceptionLogPrefix => "A2C Viewer";
        public override string DialogueTitle => "A2C Configuration Tool";
    }

}
