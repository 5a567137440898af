/*
 * Dialog for collecting support files. Its title doubles as DisplayName, and activation is
 * forwarded to OnActivatedAsync subscribers on a thread-pool thread.
 */
#region

using System;

using InTouch.App.Prompts;

using Task = System.Threading.Tasks.Task;

#endregion

namespace InTouch.App.Views
{
    public partial class CollectSupportFilesView : VELNONOR.Presentation.Controls.Dialog, IWindow
    {
        #region Constructors

        public CollectSupportFilesView()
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
            // Handlers are not awaited, so they may still run after base.OnActivated returns and
            // must marshal any UI access to the dispatcher.
            Task.Run(() => OnActivatedAsync?.Invoke(this, e));
            base.OnActivated(e);
        }

        #endregion
    }
}
