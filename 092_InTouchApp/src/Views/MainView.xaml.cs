/*
 * Main window whose title serves as DisplayName. Its activation is forwarded to OnActivatedAsync
 * handlers on a thread-pool thread, and it closes the flyout when its border is pressed.
 */
#region

using System;
using System.Windows;
using System.Windows.Input;

using InTouch.App.Prompts;
using InTouch.App.ViewModels;

using Task = System.Threading.Tasks.Task;

#endregion

namespace InTouch.App.Views
{
    public partial class MainView : VELNONOR.Presentation.Controls.Window, IWindow
    {
        #region Constructors

        public MainView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public string DisplayName
        {
            get => Title;
            set => Title = value;
        }

        #endregion

        #region Public events

        public event EventHandler OnActivatedAsync;

        #endregion

        #region Methods

        protected override void OnActivated(EventArgs e)
        {
            // Handlers run off the UI thread, so activation is not held up by them.
            Task.Run(() => OnActivatedAsync?.Invoke(this, e));
            base.OnActivated(e);
        }

        private async void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The cast requires DataContext to be a MainViewModel; any other non-null value fails
            // the cast here.
            await ((MainViewModel) DataContext).CloseFlyout();
        }

        #endregion
    }
}
