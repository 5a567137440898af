/*
 * Shows dialogs one at a time in stack order. Opening a dialog sets the current one aside, and
 * each ShowDialogAsync call waits for its own dialog to close, then restores the dialog it
 * displaced. A semaphore serialises changes to the stack and the active item, and it is released
 * while a dialog is open so that nested dialogs can open on top.
 */
using Caliburn.Micro;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels
{
    public class DialogManagerViewModel : Conductor<IDeactivate>.Collection.OneActive, IDialogManager, IDisposable
    {
        #region Fields
        private readonly IViewModelsFactory _viewModelsFactory;
        /// <summary>
        /// An initial count of 1 makes this an async mutex around the stack and ActiveItem.
        /// </summary>
        private readonly SemaphoreSlim _dialogsStackLockAsync = new(1);
        private readonly Stack<IDeactivate> _dialogStack = new();
        #endregion Fields
        #region Constructors
        public DialogManagerViewModel(IViewModelsFactory viewModelsFactory)
        {
            _viewModelsFactory = viewModelsFactory;
        }
        #endregion Constructors
        #region Properties
        public bool IsDialogOpen => ActiveItem is not null;
        public IDeactivate OpenDialog => ActiveItem;
        public bool Disposed { get; private set; }
        #endregion Properties
        #region Methods
        public async Task ShowDialogAsync<TDialog>() where TDialog : IDeactivate
        {
            var newDialog = _viewModelsFactory.GetInstance<TDialog>();
            await ShowDialogAsync(newDialog);
        }
        public async Task ShowDialogAsync(IDeactivate newDialog)
        {
            // Completes only on a real close: a newer dialog replacing this one deactivates it
            // with WasClosed false, which is ignored.
            TaskCompletionSource<bool> newDialogTcs = new TaskCompletionSource<bool>();

            EventHandler<DeactivationEventArgs> onDialogClosed = (sender, e) =>
            {
                if (e.WasClosed)
                {
                    newDialogTcs.SetResult(true);
                }
            };
            
            // Subscribing before activation means a close that happens during activation still
            // completes the task.
            newDialog.Deactivated += onDialogClosed;

            await _dialogsStackLockAsync.WaitAsync();
            if (ActiveItem is not null)
                _dialogStack.Push(ActiveItem);

            // The OneActive conductor deactivates the previous item here without closing it.
            ActivateItem(newDialog);
            NotifyOfPropertyChange(() => IsDialogOpen);
            NotifyOfPropertyChange(() => OpenDialog);
            _dialogsStackLockAsync.Release();
            // The lock is not held while waiting, so other dialogs can be shown or closed
            // meanwhile.
            await newDialogTcs.Task;
            newDialog.Deactivated -= onDialogClosed;

            await _dialogsStackLockAsync.WaitAsync();
            // Restores the dialog this one displaced; with an empty stack the manager stays with
            // no active dialog. A dialog closed while still waiting on the stack is only removed.
            if (_dialogStack.Contains(newDialog))
            {
                // ToArray lists the stack top first, so the backward loop re-pushes from the
                // bottom and keeps the order: with A, B, C (C on top) and B closing, it pushes A,
                // then C.
                var waiting = _dialogStack.ToArray();
                _dialogStack.Clear();
                for (int i = waiting.Length - 1; i >= 0; i--)
                    if (!ReferenceEquals(waiting[i], newDialog))
                        _dialogStack.Push(waiting[i]);
            }
            else if (_dialogStack.Count > 0)
                ActivateItem(_dialogStack.Pop());

            NotifyOfPropertyChange(() => IsDialogOpen);
            NotifyOfPropertyChange(() => OpenDialog);
            _dialogsStackLockAsync.Release();
        }
        public void CloseDialog(IDeactivate dialogToClose)
        {
            // Only the active dialog can be closed this way; any other dialog is ignored.
            if (ActiveItem == dialogToClose)
            {
                DeactivateItem(ActiveItem, true);
            }
        }
        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _dialogsStackLockAsync.Dispose();
            }
        }
        public void Dispose()
        {
            // Repeated calls return here, so the semaphore is disposed once.
            if (Disposed)
            {
                return;
            }
            Disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Support
        #endregion Methods
    }
}
