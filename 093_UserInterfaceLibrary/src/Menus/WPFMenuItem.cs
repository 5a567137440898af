/*
 * A view model for a menu entry that carries a display name, the command to run and an optional
 * image path, all fixed at construction. Only IsEnabled can change afterwards.
 */
using System.Windows.Input;
using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.Menus
{
    public class WPFMenuItem : ViewModel
    {
        private readonly ICommand _command;
        private readonly string _name;
        private bool _enabled;
        private string _image_path;

        public ICommand Command => _command;

        public string ImagePath => _image_path;

        public bool IsEnabled
        {
            get =>_enabled;
            // Stores the new value without calling notifyPropertyChanged.
            set
            {
                _enabled = value;
            }
        }

        public string Name => _name;

        public WPFMenuItem(string name, ICommand command) : base(false)
        {
            this._name = name;
            this._command = command;
            // Items start enabled; only this second constructor sets ImagePath, which is otherwise
            // null.
            this._enabled = true;
        }

        public WPFMenuItem(string name, ICommand command, string image_path) : base(false)
        {
            this._name = name;
            this._command = command;
            this._enabled = true;
            this._image_path = image_path;
        }
    }
}
