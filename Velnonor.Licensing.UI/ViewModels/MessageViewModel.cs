using Velnonor.Licensing.UI.Helpers;

namespace Velnonor.Licensing.UI.ViewModels
{
    /// <summary>
    /// A message the licensing service shows to the user.
    /// </summary>
    public class MessageViewModel : BaseViewModel
    {
        public MessageViewModel(string title, string type, DialogMode dialogMode)
        {
            Title = title;
            Type = type;
            DialogMode = dialogMode;
        }

        public string Title { get; }

        public string Type { get; }

        public DialogMode DialogMode { get; }

        public string Message { get; set; }
    }
}
