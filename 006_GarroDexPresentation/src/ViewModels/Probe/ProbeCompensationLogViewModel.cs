/*
 * Shows the compensation history of one probe on one device and lets the user delete entries or
 * make one entry active. LoadProbeCompensationLog stores the probe, the device serial number and
 * the dual-seat flag, then RefreshCompensationList fetches the log from the probes manager, keeps
 * only the entries for the probe's current seat, and wraps each one in an item view model that
 * carries its offsets from the active entry. The view reports its multi-selection through
 * SelectedCompensationItemsChanged, which fills a shared selection list. The Can* guards and the
 * delete and activate commands all read that list. Exceptions from the manager calls are caught
 * and shown as error prompts instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velnonor.Ux.DataModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;
using System.Threading.Tasks;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Views;

namespace GarroDex.Presentation.ViewModels.Probe
{
    /// <summary>
    /// Wraps one compensation record for display. Most values are read live from the data model,
    /// while the six deltas are computed once in the constructor and never change afterwards.
    /// </summary>
    public class ProbeCompensationLogItemViewModel
    {
        public IProbeCompensation DataModel { get; private set; }

        public bool IsActive => DataModel.IsActiveCompensation;

        public DateTime CompensationDate => DataModel.ProbeCompensationDate;

        public double X => DataModel.X;

        public double Y => DataModel.Y;

        public double Z => DataModel.Z;

        /// <summary>
        /// Null when no active compensation was supplied or when this record is the active one, so
        /// the delta columns can stay blank for those rows.
        /// </summary>
        public double? DeltaX { get; private set; }

        public double? DeltaY { get; private set; }

        public double? DeltaZ { get; private set; }

        public double? DeltaA { get; private set; }

        public double? DeltaB { get; private set; }

        public double? DeltaC { get; private set; }

        public double TwoSigma => DataModel.TwoSigma;

        public double MaxError => DataModel.MaxError;

        public ProbeCompensationMethod Method => DataModel.CompensationMethod;

        public double Temperature => DataModel.ProbeTemperature;

        /// <summary>
        /// True for every seat value except SEAT_NONE, so this flag is set per record and does not
        /// depend on the dialog-level DualSeatSupported.
        /// </summary>
        public bool DualSeatSupported => DataModel.Seat != ProbeSeat.SEAT_NONE;

        public string Seat
        {
            get
            {
                // Maps the seat to a localized label; SEAT_NONE or any other unlisted value yields
                // null.
                switch (DataModel.Seat)
                {
                    case ProbeSeat.SEAT_FRONT:
                        return Resources.LabelProbeSeatFront;
                    case ProbeSeat.SEAT_TOP:
                        return Resources.LabelProbeSeatTop;
                    default:
                        return null;
                }
            }
        }
        #region Constructor

        public ProbeCompensationLogItemViewModel(IProbeCompensation dataModel, IProbeCompensation activeCompensationDataModel = null)
        {
            DataModel = dataModel;

            // Deltas are the active value minus this record's value. For example, an active X of
            // 10.2 and a record X of 10.0 give DeltaX of about 0.2. The check uses reference
            // identity, so a separate object with identical values still gets deltas, all zero.
            if (activeCompensationDataModel != null && !ReferenceEquals(dataModel, activeCompensationDataModel))
            {
                DeltaX = activeCompensationDataModel.X - dataModel.X;
                DeltaY = activeCompensationDataModel.Y - dataModel.Y;
                DeltaZ = activeCompensationDataModel.Z - dataModel.Z;
                DeltaA = activeCompensationDataModel.A - dataModel.A;
                DeltaB = activeCompensationDataModel.B - dataModel.B;
                DeltaC = activeCompensationDataModel.C - dataModel.C;
            }
        }

        #endregion
    }

    [View(typeof(DefaultHeaderView), Context ="Header")]
    public class ProbeCompensationLogViewModel : DialogViewModelBase, IProbeCompensationLogViewModel, IHelpContext
    {
        #region Private members

        private ProbeCompensationLogItemViewModel _selectedCompensationItem;

        private readonly IProbesManager _probesManager;
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly ILogger _logger;

        private ObservableCollection<ProbeCompensationLogItemViewModel> _compensationLogItems;
        private ProbeBaseModel _probeModel;
        private string _deviceSerialNumber;
        /// <summary>
        /// Mirrors the view's multi-selection. Only SelectedCompensationItemsChanged fills it, and
        /// it is kept separately from the single SelectedCompensationItem.
        /// </summary>
        private readonly List<ProbeCompensationLogItemViewModel> _selectedLogItems;

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="probesManager"></param>
        /// <param name="promptManager"></param>
        /// <param name="busyIndicatorService"></param>
        public ProbeCompensationLogViewModel(IProbesManager probesManager, IPromptManager promptManager, IBusyIndicatorService busyIndicatorService)
        {
            _probesManager = probesManager;
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            // Gives the logger a context of the runtime type, so log entries name this view model
            // or a subclass of it.
            _logger = Log.ForContext(GetType());

            _compensationLogItems = new ObservableCollection<ProbeCompensationLogItemViewModel>();
            _selectedLogItems = new List<ProbeCompensationLogItemViewModel>();

            Title = Resources.ProbeCompensationLogTitle;
            // The breadcrumb below reuses this command, so clicking the breadcrumb and going back
            // both close the dialog.
            GoBackCommand = new RelayCommand(Close);

            BreadCrumbItems = new ObservableCollection<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    Description = Resources.ProbeCompensationLogBreadCrumbTitle,
                    IsChecked = true,
                    Command = GoBackCommand
                }
            };
        }

        #endregion

        #region View Binding properties

        /// <summary>
        /// Gets or sets the breadcrumb items.
        /// </summary>
        public ObservableCollection<BreadCrumbItem> BreadCrumbItems { get; set; }

        /// <summary>
        /// The device serial number linked to that probe
        /// </summary>
        public string DeviceSerialNumber
        {
            get => _deviceSerialNumber;
            private set => Set(ref _deviceSerialNumber, value);
        }

        /// <summary>
        /// The probe ID if any otherwise -1
        /// </summary>
        public int ProbeId => _probeModel?.ProbeId ?? -1;

        /// <summary>
        /// The probe name
        /// </summary>
        public string ProbeName => _probeModel != null ? _probeModel.OriginalName : string.Empty;

        /// <summary>
        /// Define if the probe is an Arm one (L-Type)
        /// </summary>
        public bool IsAnLlp => _probeModel != null && Enum.IsDefined(typeof(ProbLlpType), (ProbLlpType)_probeModel.Type);

        /// <summary>
        /// All compensation logs collected from the probe
        /// </summary>
        public ObservableCollection<ProbeCompensationLogItemViewModel> CompensationLogItems
        {
            get => _compensationLogItems;
            private set => Set(ref _compensationLogItems, value);
        }

        /// <summary>
        /// The currently selected item.
        /// </summary>
        public ProbeCompensationLogItemViewModel SelectedCompensationItem
        {
            get => _selectedCompensationItem;
            // Holds a single item, separate from _selectedLogItems. DeleteCompensation clears it
            // when that item is removed, and SetCompensationActive restores it after the list is
            // rebuilt.
            set => Set(ref _selectedCompensationItem, value);
        }

        private bool _dualSeatSupported;

        /// <summary>
        /// Define if the probe can give compensation per seat of the probe
        /// </summary>
        public bool DualSeatSupported
        {
            get => _dualSeatSupported;
            private set => Set(ref _dualSeatSupported, value);
        }

        /// <summary>
        /// Go back relay command
        /// </summary>
        public RelayCommand GoBackCommand { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Indicate the current compensation selected can be erased
        /// </summary>
        public bool CanDeleteCompensation
        {
            get
            {
                // Without this check, All on an empty list would return true and deletion would be
                // enabled with nothing selected.
                if (_selectedLogItems.Count == 0)
                    return false;

                // Deletion is refused if any selected entry is the active compensation, so the
                // active entry cannot be removed from this dialog.
                return _selectedLogItems.All(x => !x.IsActive);
            }
        }

        /// <summary>
        /// Delete the currently selected compensation
        /// </summary>
        public async Task DeleteCompensation()
        {
            try
            {
                // Takes a snapshot copy, so the loop walks a fixed list even if the selection
                // changes during the awaits.
                var selectedItems = _selectedLogItems.ToList();
                var removed = new List<ProbeCompensationLogItemViewModel>();
                foreach (var item in selectedItems)
                {
                    // Deletes one entry per call, in selection order. On the first failure the
                    // loop stops and later entries are left on the device, but entries already
                    // deleted are still removed from the display below.
                    if (!await _probesManager.DeleteProbeCompensation(DeviceSerialNumber, ProbeId, item.DataModel))
                    {
                        _logger.Error("The compensation information was not erased.");
                        _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_CompensationLogErrorOnDelete, PromptCategory.Error, PromptInputType.Ok, true));
                        break;
                    }

                    removed.Add(item);
                }

                // Only entries the manager confirmed as deleted are removed from the displayed
                // collection.
                foreach (var item in removed)
                {
                    CompensationLogItems.Remove(item);
                    if (ReferenceEquals(SelectedCompensationItem, item))
                        SelectedCompensationItem = null;
                }

            }
            catch (Exception exception)
            {
                // Any exception thrown by the manager is shown to the user as an error prompt
                // carrying its message.
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
        }

        /// <summary>
        /// Indicate the current compensation selected can be set active
        /// </summary>
        public bool CanSetCompensationActive
        {
            get
            {
                // Activation requires four things: the probe is active on the device, exactly one
                // entry is selected, that entry is not already active, and its seat matches the
                // probe's current seat.
                return _probeModel.IsProbeActive 
                       && _selectedLogItems.Count == 1
                       && !_selectedLogItems[0].IsActive
                       && _probeModel.Seat == _selectedLogItems[0].DataModel.Seat;
            }
        }
            
        /// <summary>
        /// Set the currently selected compensation to active
        /// </summary>
        public async Task SetCompensationActive()
        {
            try
            {
                // Single() relies on the guard above having ensured that exactly one entry is
                // selected.
                if (!await _probesManager.SetProbeCompensationActive(DeviceSerialNumber, ProbeId, _selectedLogItems.Single().DataModel))
                {
                    _logger.Error("Unable to set compensation active.");
                    _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_CompensationLogErrorOnSetActive, PromptCategory.Error, PromptInputType.Ok, true));
                    return;
                }

                var previousSelectedItem = SelectedCompensationItem;
                // Activating an entry changes which record is the baseline, so every item's deltas
                // change. The list is therefore rebuilt, which creates new item instances.
                await RefreshCompensationList();

                // Because the rebuilt items are new objects, the previous selection is found again
                // by matching its compensation date. If no date matches, the selection becomes
                // null.
                SelectedCompensationItem = CompensationLogItems.FirstOrDefault(x => x.CompensationDate == previousSelectedItem.CompensationDate);
            }
            catch (Exception exception)
            {
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
        }

        /// <summary>
        /// Close this dialog 
        /// </summary>
        public void CloseCompensation()
        {
            Close();
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Loads the probe compensation log.
        /// </summary>
        /// <param name="probeModel">The probe model.</param>
        /// <param name="deviceSerialNumber">Device serial number</param>
        /// <param name="dualSeatSupported">Value to indicate if dual seat is supported</param>
        public async Task<bool> LoadProbeCompensationLog(ProbeBaseModel probeModel, string deviceSerialNumber, bool dualSeatSupported)
        {
            // A null probe returns false and leaves every field unchanged.
            if (probeModel == null)
                return false;

            DeviceSerialNumber = deviceSerialNumber;
            _probeModel = probeModel;
            DualSeatSupported = dualSeatSupported;

            // Returns false only when fetching the log throws. An empty log still returns true.
            return await RefreshCompensationList();
        }

        /// <summary>
        /// Fired when the collection of the selected items has changed.
        /// </summary>
        /// <param name="selectedItems">New selection</param>
        public void SelectedCompensationItemsChanged(System.Collections.IList selectedItems)
        {
            // Replaces the selection rather than merging with it. Both guards are then re-notified
            // so the bound buttons re-evaluate whether they are enabled.
            _selectedLogItems.Clear();
            _selectedLogItems.AddRange(selectedItems.Cast<ProbeCompensationLogItemViewModel>());
            NotifyOfPropertyChange(() => CanDeleteCompensation);
            NotifyOfPropertyChange(() => CanSetCompensationActive);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Refresh the compensation list
        /// </summary>
        private async Task<bool> RefreshCompensationList()
        {
            // The busy indicator is shown before the fetch and hidden in the finally block on
            // every path, including errors.
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                // Keeps only entries whose seat equals the probe's current seat. For example, a
                // probe on the front seat hides its top-seat entries.
                var logItems = (await _probesManager.GetProbeCompensationLog(DeviceSerialNumber, ProbeId))
                    .Where(x => x.Seat == _probeModel.Seat)
                    .ToArray();
                // An empty result shows an information prompt, but still installs an empty list
                // and returns true.
                if (!logItems.Any())
                    _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_CompensationLogWarningNoDataFound, PromptCategory.Information));

                // The first active entry becomes the baseline for the deltas. If no entry is
                // active, every item's deltas stay null.
                var activeCompensation = logItems.FirstOrDefault(x => x.IsActiveCompensation);
                // Assigns a new collection through the property setter, which raises a change
                // notification, instead of changing the old collection in place.
                CompensationLogItems = new ObservableCollection<ProbeCompensationLogItemViewModel>(logItems.Select(x => new ProbeCompensationLogItemViewModel(x, activeCompensation)));
                return true;
            }
            catch (Exception exception)
            {
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                return false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();    
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose Pattern
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the selection and the displayed items before the base class disposes.
                SelectedCompensationItem = null;
                CompensationLogItems.Clear();
            } 
           
            base.Dispose(disposing);
        }

        #endregion

        #region Help support
        /// <summary>
        /// Gets the help topic corresponding to current view.
        /// </summary>
        public string HelpTopic => @"ProbesViewLog";
        #endregion
    }
}
