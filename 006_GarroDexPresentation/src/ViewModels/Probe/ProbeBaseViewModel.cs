namespace GarroDex.Presentation.ViewModels.Probe
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    using Caliburn.Micro;

    using Core.Patterns;
    using Core.Services;
    using Core.ViewModels;

    using DataModels.Prompts;

    using Velnonor.Ux.DataModels;

    using Factories;

    using Interfaces;

    using DataModels.Probe;

    using Properties;

    using Services;

    using System.ComponentModel;

    /// <summary>
    /// This is the base class for the view models dedicated to probes
    /// </summary>
    /// <typeparam name="T">Type of data model associated to the view model</typeparam>
    public abstract class ProbeBaseViewModel<T> : TrackableViewModel<T>, IProbeViewModel where T : ProbeBaseModel, new()
    {
        #region Private Members

        private readonly IFileManager _fileManager;

        #endregion

        /// <summary>
        /// Base Model class constructor
        /// </summary>
        protected ProbeBaseViewModel(IPromptManager promptManager, IValidationManager validationManager, IDeviceManager deviceManager,
            IViewModelsFactory viewModelFactory, IFileManager fileManager, IProbesManager probesManager)
        {
            PromptManager = promptManager;
            ValidationManager = validationManager;
            DeviceManager = deviceManager;
            ViewModelFactory = viewModelFactory;
            _fileManager = fileManager;
            ProbesManager = probesManager;

            // The title and breadcrumb are fixed at construction, so every probe view model starts
            // on the edit screen; the breadcrumb's go-back command is the same command that
            // discards pending edits.
            Title = Properties.Resources.ProbeManagementTitle;
            GoBackCommand = new RelayCommand(CancelChanges);

            BreadCrumbItems = new ObservableCollection<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    Description = Properties.Resources.ProbeEditBreadCrumbTitle,
                    IsChecked = true,
                    Command = GoBackCommand,
                    ToolTip = Resources.BreadCrumbGoBackBtnTooltip
                }
            };
        }

        #region Abstract 

        /// <summary>
        /// Order the the probe management service to set the current probe linked.
        /// </summary>
        public abstract Task<bool> SetCurrentProbe(ProbeBaseModel probeModel, string deviceSerialNumber);

        #endregion

        #region Properties

        /// <summary>
        /// Gets the prompt manager.
        /// </summary>
        protected IPromptManager PromptManager { get; }

        /// <summary>
        /// Gets the validation manager.
        /// </summary>
        protected IValidationManager ValidationManager { get; }

        /// <summary>
        /// Gets the device manager.
        /// </summary>
        protected IDeviceManager DeviceManager { get; }

        /// <summary>
        /// Gets the viewmodel factory
        /// </summary>
        protected IViewModelsFactory ViewModelFactory { get; }

        /// <summary>
        /// Gets the probes manager
        /// </summary>
        protected IProbesManager ProbesManager { get; }

        /// <summary>
        /// Gets or sets the breadcrumb items.
        /// </summary>
        public ObservableCollection<BreadCrumbItem> BreadCrumbItems { get; set; }

        /// <summary>
        /// Gets the device serial number.
        /// </summary>
        public string DeviceSerialNumber { get; set; }

        /// <summary>
        /// Gets the probe data model
        /// </summary>
        public ProbeBaseModel ProbeBaseModel => (ProbeBaseModel)CurrentModel;

        /// <summary>
        /// Gets the probe id
        /// </summary>
        public int? ProbeId => CurrentModel.ProbeId;

        /// <summary>
        /// Gets the probe serial number
        /// </summary>
        public string SerialNumber => CurrentModel.SerialNumber;

        /// <summary>
        /// Gets the probe type
        /// </summary>
        public ProbeType Type => CurrentModel.Type;

        /// <summary>
        /// Gets the probe original name
        /// </summary>
        public string OriginalName => CurrentModel.OriginalName;

        /// <summary>
        /// Gets or sets the probe name
        /// </summary>
        public string Name
        {
            get => CurrentModel.Name;
            // The original value is passed so the base can tell whether the edited name differs
            // from what was loaded; setting it back to the original value can count as no change.
            set => UpdateModelProperty(OriginalModel.Name, CurrentModel.Name, value, newValue => CurrentModel.Name = newValue);
        }

        /// <summary>
        /// Gets the compensation temperature
        /// </summary>
        public double CompensationTemperature => CurrentModel.CompensationTemperature;

        /// <summary>
        /// Gets the compensation date
        /// </summary>
        public DateTime? CompensationDate =>
            CurrentModel.CompensationDate == DateTime.MinValue && CurrentModel.LatestCalibrations.Length == 0
                ? null as DateTime?
                : CurrentModel.CompensationDate;

        /// <summary>
        /// Gets the probe dimension X
        /// </summary>
        public double DimensionX => CurrentModel.DimensionX;

        /// <summary>
        /// Gets the probe dimension Y
        /// </summary>
        public double DimensionY => CurrentModel.DimensionY;

        /// <summary>
        /// Gets the probe dimension Z
        /// </summary>
        public double DimensionZ => CurrentModel.DimensionZ;

        /// <summary>
        /// Returns True if the probe is active for the linked device
        /// </summary>
        public bool IsProbeActive => CurrentModel.IsProbeActive;

        /// <summary>
        /// Gets or sets the probe connection status
        /// </summary>
        public virtual bool IsConnected
        {
            get => CurrentModel.IsConnected;
            set
            {
                // The connection flag is written straight to the current model and never through
                // UpdateModelProperty, so a change of connection is not compared against the
                // original model.
                CurrentModel.IsConnected = value;
                NotifyOfPropertyChange(() => IsConnected);
            }
        }

        /// <summary>
        /// Gets the probe calibration status (False value is specially for HD probe)
        /// </summary>
        public bool IsCalibrated => CurrentModel.IsCalibrated;

        /// <summary>
        /// Gets or sets whether the probe is the one linked to this equipement
        /// </summary>
        public bool IsMyProbe
        {
            get => CurrentModel.IsMyProbe;
            set => UpdateModelProperty(OriginalModel.IsMyProbe, CurrentModel.IsMyProbe, value, newValue => CurrentModel.IsMyProbe = newValue);
        }

        /// <summary>
        /// Gets or sets the probe image id.
        /// </summary>
        public string CustomImageId
        {
            get => CurrentModel.CustomImageId;
            protected set
            {
                // The image-loaded flag is only touched when the image id itself changed. A
                // non-empty id marks a new custom image; resetting to empty clears that flag
                // again.
                if (UpdateModelProperty(OriginalModel.CustomImageId, CurrentModel.CustomImageId, value,
                        newValue => CurrentModel.CustomImageId = newValue))
                    UpdateModelProperty(OriginalModel.NewCustomImageLoaded, CurrentModel.NewCustomImageLoaded,
                        !string.IsNullOrEmpty(value), newValue => CurrentModel.NewCustomImageLoaded = newValue);
            }
        }

        /// <summary>
        /// Gets the go back command.
        /// </summary>
        public RelayCommand GoBackCommand { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        public abstract bool IsEditable { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens browser to load an image.
        /// </summary>
        public void LoadCustomImage()
        {
            // An empty or null result means the user cancelled the browse, so the current image is
            // kept rather than cleared.
            var imageId = _fileManager.SearchFile(null, null);
            if (!string.IsNullOrEmpty(imageId))
                CustomImageId = imageId;
        }

        /// <summary>
        /// Resets the image
        /// </summary>
        public void ResetImage()
        {
            // Empty rather than null, so the image-loaded flag computed from IsNullOrEmpty becomes
            // false.
            CustomImageId = string.Empty;
        }

        /// <summary>
        /// Closes this dialog
        /// </summary>
        public void CancelChanges()
        {
            Close();
        }

        /// <summary>
        /// Run the NewProbeAdded event
        /// </summary>
        /// <param name="probeId">The new probe id</param>
        protected void OnNewProbeAdded(int? probeId, string probeName)
        {
            ProbeAdded?.Invoke(this, new DeviceEventArgs(probeId, probeName, DeviceSerialNumber));
        }

        /// <summary>
        /// Run The ProbeEdited event
        /// </summary>
        /// <param name="probeId">The edited probe id</param>
        /// <param name="probeName"></param>
        protected void OnProbeEdited(int? probeId, string probeName)
        {
            ProbeEdited?.Invoke(this, new DeviceEventArgs(probeId, probeName, DeviceSerialNumber));
        }

        /// <summary>
        /// Loads a new probe data.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="newProbeType">The new probe type</param>
        public virtual async Task<bool> LoadNewProbeData(string deviceSerialNumber, ProbeType newProbeType)
        {
            // A blank model of the concrete type T, editable, with only the probe type set; it
            // then goes through the same path as a clone.
            return await LoadNewProbeData(deviceSerialNumber, new T
            {
                Type = newProbeType,
                IsEditable = true
            });
        }

        /// <summary>
        /// View the user to load datas from an existing probe but with a new identity.
        /// This means : 
        /// - ASSIGN A NEW PROBE ID TO THE PROBE
        /// - NULL THE PROBE SERIAL NUMBER
        /// IMPORTANT: Device serial number is await from this viewmodel and will be forced after seleted probe data copy to the 
        /// viewmodel in your child viewmodel.
        /// </summary>
        public virtual async Task<bool> LoadProbeToClone(string deviceSerialNumber, ProbeBaseModel probeToCloneModel)
        {
            // Create a new Model
            var newProbeModel = new T();

            // Copy Probe datas to the new model
            if (!probeToCloneModel.CopyData(newProbeModel))
                return false;

            // If CopyData reports failure, nothing is loaded and the view model keeps its previous
            // models.
            return await LoadNewProbeData(deviceSerialNumber, newProbeModel);
        }

        /// <summary>
        /// Loads new probe datas. 
        /// A new device serial number may be provided to affect the probe to a new device
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="newProbeModel">The new probe data model</param>
        public virtual async Task<bool> LoadNewProbeData(string deviceSerialNumber, ProbeBaseModel newProbeModel)
        {
            // The device serial number is stored before the models are replaced, so events raised
            // later carry the device this new probe belongs to.
            DeviceSerialNumber = deviceSerialNumber;

            // Set to Original and Current Model
            SetOriginalModel((T)newProbeModel);

            // Set IsModelNew Flag to true
            IsModelNew = true;

            // Nothing is awaited here; the Task return only lets derived classes override with
            // real asynchronous work.
            return await Task.FromResult(true);
        }

        #endregion
       
        #region Events

        /// <summary>
        /// Called when a new probe has been added.
        /// </summary>
        public event EventHandler<DeviceEventArgs> ProbeAdded;

        /// <summary>
        /// Called when a probe has been edited.
        /// </summary>
        public event EventHandler<DeviceEventArgs> ProbeEdited;

        #endregion

        #region Disposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both models are dropped on dispose, so any property read afterwards that goes
                // through CurrentModel will fail.
                CurrentModel = default;
                OriginalModel = default;
            }

            base.Dispose(disposing);
        }

        #endregion

    }
}
