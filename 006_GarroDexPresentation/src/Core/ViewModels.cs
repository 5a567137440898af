using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using GarroDex.Presentation.Core.Interfaces;

namespace GarroDex.Presentation.Core.ViewModels
{
    /// <summary>
    /// Base of the screens: a Caliburn screen with a title that can be closed and disposed.
    /// </summary>
    public abstract class DialogViewModelBase : Screen, IDialog
    {
        private string _title;

        public bool Disposed { get; private set; }

        public virtual string Title
        {
            get { return _title; }
            set
            {
                if (Set(ref _title, value))
                {
                    DisplayName = value;
                }
            }
        }

        /// <summary>
        /// Closes the screen (its conductor removes it, or its window closes).
        /// </summary>
        public virtual void Close()
        {
            TryClose();
        }

        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }

            Disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A screen that edits a copy (CurrentModel) of a loaded model (OriginalModel): changes are
    /// pending until committed with UpdateModelChanges or dropped with UndoModelChanges.
    /// </summary>
    public abstract class TrackableViewModel<T> : DialogViewModelBase where T : class, ICloneable
    {
        private T _originalModel;
        private T _currentModel;
        private bool _isModelNew;

        // The model overrides Equals to compare values.
        private static readonly bool ModelComparesValues = typeof(T).GetMethod(nameof(Equals), new[] { typeof(object) })?.DeclaringType != typeof(object);

        public T OriginalModel
        {
            get { return _originalModel; }
            protected set { Set(ref _originalModel, value); }
        }

        public T CurrentModel
        {
            get { return _currentModel; }
            protected set
            {
                if (_currentModel is INotifyPropertyChanged previous)
                {
                    previous.PropertyChanged -= OnPropertyChanged;
                }

                _currentModel = value;
                if (_currentModel is INotifyPropertyChanged current)
                {
                    current.PropertyChanged += OnPropertyChanged;
                }

                NotifyOfPropertyChange(nameof(CurrentModel));
            }
        }

        /// <summary>
        /// The model was made here and has never been saved.
        /// </summary>
        public bool IsModelNew
        {
            get { return _isModelNew; }
            protected set
            {
                if (Set(ref _isModelNew, value))
                {
                    NotifyOfPropertyChange(nameof(HasPendingChanges));
                }
            }
        }

        public bool WasLoadedSuccessfully { get; protected set; }

        /// <summary>
        /// The properties whose edited value differs from the loaded one.
        /// </summary>
        public List<string> PropertiesChanged { get; } = new List<string>();

        /// <summary>
        /// The edited copy differs from the loaded model: by the model's own Equals where it
        /// compares values, else by the properties UpdateModelProperty recorded as changed.
        /// </summary>
        public virtual bool IsModelDirty => OriginalModel != null && (ModelComparesValues ? !OriginalModel.Equals(CurrentModel) : PropertiesChanged.Count > 0);

        public virtual bool HasPendingChanges => IsModelNew || IsModelDirty;

        /// <summary>
        /// Starts editing a copy of this model.
        /// </summary>
        public void SetOriginalModel(T model, bool isModelNew = false)
        {
            OriginalModel = model;
            CurrentModel = (T)model?.Clone();
            PropertiesChanged.Clear();
            WasLoadedSuccessfully = model != null;
            IsModelNew = isModelNew;
            Refresh();
        }

        /// <summary>
        /// Replaces the loaded model, keeping the edits as they are.
        /// </summary>
        public void ReloadOriginalModel(T model)
        {
            OriginalModel = model;
            if (CurrentModel == null)
            {
                CurrentModel = (T)model?.Clone();
            }

            WasLoadedSuccessfully = model != null;
            Refresh();
        }

        /// <summary>
        /// Commits the edits: they become the loaded model.
        /// </summary>
        public void UpdateModelChanges()
        {
            OriginalModel = (T)CurrentModel?.Clone();
            PropertiesChanged.Clear();
            IsModelNew = false;
            Refresh();
        }

        /// <summary>
        /// Drops the edits; the views are told unless notify is false.
        /// </summary>
        public void UndoModelChanges(bool notify = true)
        {
            CurrentModel = (T)OriginalModel?.Clone();
            PropertiesChanged.Clear();
            if (notify)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Sets a property of the edited copy when the value changed (under the comparer given, else
        /// the default one), and tells the views about it and about the pending changes.
        /// </summary>
        protected bool UpdateModelProperty<TValue>(TValue originalValue, TValue currentValue, TValue newValue,
            Action<TValue> modelUpdater, [CallerMemberName] string propertyName = null, IEqualityComparer<TValue> comparer = null)
        {
            if ((comparer ?? EqualityComparer<TValue>.Default).Equals(currentValue, newValue))
            {
                return false;
            }

            modelUpdater(newValue);
            PropertiesChanged.Remove(propertyName);
            if (!(comparer ?? EqualityComparer<TValue>.Default).Equals(originalValue, newValue))
            {
                PropertiesChanged.Add(propertyName);
            }

            NotifyOfPropertyChange(propertyName);
            NotifyOfPropertyChange(nameof(IsModelDirty));
            NotifyOfPropertyChange(nameof(HasPendingChanges));
            return true;
        }

        /// <summary>
        /// Called when a property of the edited copy changes.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(nameof(IsModelDirty));
            NotifyOfPropertyChange(nameof(HasPendingChanges));
        }
    }

    /// <summary>
    /// A screen that conducts one active child screen.
    /// </summary>
    public abstract class ConductorViewModel : Conductor<IDialog>, IDialog
    {
        private string _title;

        public bool Disposed { get; private set; }

        public virtual string Title
        {
            get { return _title; }
            set
            {
                if (Set(ref _title, value))
                {
                    DisplayName = value;
                }
            }
        }

        public virtual void Close()
        {
            TryClose();
        }

        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }

            Disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
