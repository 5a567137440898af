/*
 * Prompt dialog that exposes its title as DisplayName and raises OnActivatedAsync on a thread-pool
 * thread each time the window is activated.
 */
#region

using System;

using InTouch.App.Prompts;

using Task = System.Threading.Tasks.Task;

#endregion

namespace InTouch.App.Views
{
    public partial class PromptView : VELNONOR.Presentation.Controls.PromptDialog, IWindow
    {
        #region Constructors

        public PromptView()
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

        #region Methods

        protected override void OnActivated(EventArgs e)
        {
            // The event fires without being awaited, so handlers must not touch UI elements
            // directly.
            Task.Run(() => OnActivatedAsync?.Invoke(this, e));
            base.OnActivated(e);
        }

        #endregion

        public event EventHandler OnActivatedAsync;
    }
}
