using System;
using GarroDex.Presentation.Core.Interfaces;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Defines the dialog event arguments passed to the dialog event
    /// </summary>
    public class DialogEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the dialog view model
        /// </summary>
        public IDialog ViewModel { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogEventArgs"/> class
        /// </summary>
        /// <param name="viewModel">The dialog view model</param>
        public DialogEventArgs(IDialog viewModel)
        {
            // The reference is stored as given, with no null check, so handlers must allow for a
            // null view model.
            this.ViewModel = viewModel;
        }
    }
}
