using System;
using Caliburn.Micro;

namespace GarroDex.Presentation.Core.Interfaces
{
    /// <summary>
    /// A screen shown in the navigation stack or as a dialog; it can be closed and disposed.
    /// </summary>
    public interface IDialog : IScreen, IDisposable
    {
        string Title { get; }

        void Close();
    }

    /// <summary>
    /// Event data carrying one value.
    /// </summary>
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T parameter)
        {
            Parameter = parameter;
        }

        public T Parameter { get; }
    }
}
