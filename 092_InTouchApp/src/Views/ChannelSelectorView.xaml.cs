/*
 * Dialog for picking a channel. It focuses the selector on creation and reports activation through
 * an event raised off the UI thread.
 */
#region

using System;

using InTouch.App.Prompts;

using Task = System.Threading.Tasks.Task;

#endregion

namespace InTouch.App.Views
{
    public partial class ChannelSelectorView : VELNONOR.Presentation.Controls.Dialog, IWindow
    {
        #region Constructors

        public ChannelSelectorView()
        {
            InitializeComponent();
            // Focus is set after InitializeComponent, because ChannelSelector exists only once the
            // XAML content is built.
            ChannelSelector.Focus();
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
            // Handlers run on a thread-pool thread, while base.OnActivated continues without
            // waiting for them.
            Task.Run(() => OnActivatedAsync?.Invoke(this, e));
            base.OnActivated(e);
        }

        #endregion
    }
}
