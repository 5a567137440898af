/*
 * Settings for a save-file prompt. As a struct, unset strings default to null and FilterIndex
 * defaults to 0.
 */
namespace InTouch.Bootstrap.Services
{
    public struct FileNamePromptOptions
    {
        public bool MultiSelect;
        public string Title;
        public string Filter;
        public string DefaultExtension;
        public string InitialDirectory;
        public int FilterIndex;
        public string FileName;
    }
}
