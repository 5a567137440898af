/*
 * Shows the stored compensation records for the eight-axis device as a selectable list. The user
 * can make one record active, delete records or export the list to CSV. On activation,
 * CompensationLogViewModel loads the device, axis and probe details and all records from the
 * application service. It wraps each record in an item marked active when it equals the active
 * record. Items hold millimetre values and format them in the globally selected length unit,
 * reformatting when that setting changes. After loading or after a change of active record, each
 * other item gets its per-axis centre distance from the active one. Collection and item changes
 * re-raise CanSetActive and CanDelete so the commands follow the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using Velnonor.Ux.DataModels;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Views;
using static System.Environment;

namespace GarroDex.Presentation.EightAxis
{
    /// <summary>
    /// One compensation record. Values stay in millimetres and are converted only when read as
    /// strings; the delta fields stay null, and so show empty, until CalculateCenterDeltas fills
    /// them.
    /// </summary>
    public class CompensationLogItemViewModel : PropertyChangedBase
    {
        private LengthUnitEnum _units;
        private bool _isSelected;
        private bool _isActive;
        private readonly bool _isValid;
        private readonly DateTime _timeStamp;
        private readonly Vector3D _center;
        private readonly Vector3D _normal;
        private readonly double _verticalError;
        private readonly double _radialError;
        private readonly double _tangentialError;

        public CompensationLogItemViewModel(int id, bool isActive, bool isValid, DateTime timeStamp, Vector3D center, Vector3D normal,
            double verticalError, double radialError, double tangentialError, LengthUnitEnum units)
        {
            Id = id;
            _isActive = isActive;
            _isValid = isValid;
            _timeStamp = timeStamp;
            _center = center;
            _normal = normal;
            _verticalError = verticalError;
            _radialError = radialError;
            _tangentialError = tangentialError;
            _units = units;
        }

        public int Id { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }

        public bool IsActive
        {
            get => _isActive;
            private set => Set(ref _isActive, value);
        }

        /// <summary>
        /// Stored time converted to local time and formatted in the current culture.
        /// </summary>
        public string TimeStamp => _timeStamp.ToLocalTime().ToString(CultureInfo.CurrentCulture);

        public string X => ConvertToLength(_center.X);

        public string Y => ConvertToLength(_center.Y);

        public string Z => ConvertToLength(_center.Z);

        private double? _deltaX;
        /// <summary>
        /// Empty string while no delta is set, which is the case for the active item and before
        /// UpdateDeltas has run.
        /// </summary>
        public string DeltaX
        {
            get
            {
                if (!_deltaX.HasValue) { return string.Empty; }

                return ConvertToLength(_deltaX.Value);
            }
        }

        private double? _deltaY;
        public string DeltaY
        {
            get
            {
                if (!_deltaY.HasValue) { return string.Empty; }

                return ConvertToLength(_deltaY.Value);
            }
        }

        private double? _deltaZ;
        public string DeltaZ
        {
            get
            {
                if (!_deltaZ.HasValue) { return string.Empty; }

                return ConvertToLength(_deltaZ.Value);
            }
        }

        /// <summary>
        /// The normal components are unitless and are shown without length conversion.
        /// </summary>
        public string I => _normal.X.ToString(LengthUnitHelper.GetUnitStringFormat(LengthUnitEnum.Millimeter));

        public string J => _normal.Y.ToString(LengthUnitHelper.GetUnitStringFormat(LengthUnitEnum.Millimeter));

        public string K => _normal.Z.ToString(LengthUnitHelper.GetUnitStringFormat(LengthUnitEnum.Millimeter));

        public string VerticalError => ConvertToLength(_verticalError);

        public string RadialError => ConvertToLength(_radialError);

        public string TangentialError => ConvertToLength(_tangentialError);

        /// <summary>
        /// Clears the deltas because they were measured against the previous active item. The
        /// fields are not properties, so the change notices are raised by hand. The caller
        /// recomputes the deltas afterwards.
        /// </summary>
        public void SetActive(bool value)
        {
            _deltaZ = null;
            _deltaX = null;
            _deltaY = null;
            IsActive = value;
            NotifyOfPropertyChange(nameof(DeltaX));
            NotifyOfPropertyChange(nameof(DeltaY));
            NotifyOfPropertyChange(nameof(DeltaZ));
        }

        /// <summary>
        /// Refresh raises a change for every property, so all formatted strings are read again in
        /// the new unit.
        /// </summary>
        public void DisplayInUnits(LengthUnitEnum units)
        {
            _units = units;
            Refresh();
        }

        /// <summary>
        /// Called on the active item with another item as argument; the argument stores its
        /// distance from this centre. Example: active centre (10, 0, 5) and item centre (12, -3, 5)
        /// give deltas 2, 3 and 0 mm.
        /// </summary>
        public void CalculateDeltas(CompensationLogItemViewModel compensation)
        {
            compensation.CalculateCenterDeltas(_center.X, _center.Y, _center.Z);
        }

        private void CalculateCenterDeltas(double x, double y, double z)
        {
            // The active item keeps empty deltas, including when UpdateDeltas passes it to itself.
            if (IsActive) { return; }

            _deltaX = Math.Abs(_center.X - x);
            _deltaY = Math.Abs(_center.Y - y);
            _deltaZ = Math.Abs(_center.Z - z);
            NotifyOfPropertyChange(nameof(DeltaX));
            NotifyOfPropertyChange(nameof(DeltaY));
            NotifyOfPropertyChange(nameof(DeltaZ));
        }

        /// <summary>
        /// Stored values are taken as millimetres and converted to the display unit; formatting
        /// uses the current culture.
        /// </summary>
        private string ConvertToLength(double value)
        {
            var inArmUnits = LengthUnitEnum.Millimeter;
            var converted = LengthUnitHelper.Convert(inArmUnits, _units, value);

            var format = LengthUnitHelper.GetUnitStringFormat(_units);
            return converted.ToString(format);
        }

        /// <summary>
        /// Invariant culture keeps the decimal separator a point so it cannot be mistaken for a CSV
        /// comma.
        /// </summary>
        private string ConvertToLengthInvariant(double value)
        {
            var converted = LengthUnitHelper.Convert(LengthUnitEnum.Millimeter, _units, value);
            return converted.ToString(LengthUnitHelper.GetUnitStringFormat(_units), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Active state is not part of the record; FromDto takes it as a separate argument.
        /// </summary>
        public CompensationDto ToDto()
        {
            return new CompensationDto(Id, _isValid, _timeStamp, _center, _normal, _verticalError, _radialError, _tangentialError);
        }

        public static CompensationLogItemViewModel FromDto(CompensationDto dto, bool isActive, LengthUnitEnum units)
        {
            return new CompensationLogItemViewModel(dto.Id, isActive, dto.IsValid, dto.TimeStamp, dto.Center, dto.Normal,
                dto.VerticalError, dto.RadialError, dto.TangentialError, units);
        }

        /// <summary>
        /// The error fields are in display units and formatted with the invariant culture.
        /// Centre and normal are raw millimetre values. The timestamp can
        /// contain commas in some cultures.
        /// </summary>
        public string ToCommaSeparated()
        {
            IFormatProvider f = CultureInfo.InvariantCulture;
            // Column order matches the header written in ExportLog.
            return $"{TimeStamp}," +
                   $"{ConvertToLengthInvariant(_verticalError)}," +
                   $"{ConvertToLengthInvariant(_radialError)}," +
                   $"{ConvertToLengthInvariant(_tangentialError)}," +
                   $"{_center.X.ToString(f)}," +
                   $"{_center.Y.ToString(f)}," +
                   $"{_center.Z.ToString(f)}," +
                   $"{_normal.X.ToString(f)}," +
                   $"{_normal.Y.ToString(f)}," +
                   $"{_normal.Z.ToString(f)}";
        }
    }

    [View(typeof(DefaultHeaderView), Context = "Header")]
    public class CompensationLogViewModel : DialogViewModelBase
    {
        // Services
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IEightAxisApplicationService _eightAxisApplicationService;
        private readonly IPromptManager _promptManager;
        private readonly IFileManager _fileManager;

        // Fields
        private string _deviceSerialNumber;
        private string _probeName;
        private string _axisSerialNumber;
        /// <summary>
        /// Backing list. Every add, remove or replace passes through ItemsOnCollectionChanged,
        /// which wires item change handlers.
        /// </summary>
        private readonly BindableCollection<CompensationLogItemViewModel> _items;
        private readonly BreadCrumbItem[] _breadCrumbItems;

        public CompensationLogViewModel(IBusyIndicatorService busyIndicatorService,
            IEightAxisApplicationService eightAxisApplicationService, IPromptManager promptManager,
            IFileManager fileManager)
        {
            _busyIndicatorService = busyIndicatorService;
            _eightAxisApplicationService = eightAxisApplicationService;
            _promptManager = promptManager;
            _fileManager = fileManager;
            _items = new BindableCollection<CompensationLogItemViewModel>();
            _breadCrumbItems = new[]
            {
                new BreadCrumbItem
                {
                    Description = Resources.EightAxisCompensationLogBreadcrumbTitle,
                    IsChecked = true
                }
            };

            GoBackCommand = new RelayCommand(Close);
            _items.CollectionChanged += ItemsOnCollectionChanged;
            Title = Resources.EightAxisCompensationLogDialogTitle;
        }

        public RelayCommand GoBackCommand { get; }
        public IEnumerable<BreadCrumbItem> BreadCrumbItems => _breadCrumbItems.AsEnumerable();

        /// <summary>
        /// A new read-only wrapper on each read, still showing later changes to _items.
        /// </summary>
        public ReadOnlyObservableCollection<CompensationLogItemViewModel> Items =>
            new ReadOnlyObservableCollection<CompensationLogItemViewModel>(_items);

        public string DeviceSerialNumber
        {
            get => _deviceSerialNumber;
            private set => Set(ref _deviceSerialNumber, value);
        }

        public string AxisSerialNumber
        {
            get => _axisSerialNumber;
            set => Set(ref _axisSerialNumber, value);
        }

        public string ProbeName
        {
            get => _probeName;
            private set => Set(ref _probeName, value);
        }

        /// <summary>
        /// True only when exactly one item is selected and that item is not already active.
        /// </summary>
        public bool CanSetActive
        {
            get
            {
                var selected = _items.Where(x => x.IsSelected).ToList();
                return selected.Count == 1 && !selected.First().IsActive;
            }
        }

        /// <summary>
        /// The service call is awaited before the local flags change. If it throws, the display
        /// keeps the old active item and the error is shown.
        /// </summary>
        public async Task SetActive()
        {
            if (!CanSetActive) { return; }

            var activeItem = _items.SingleOrDefault(x => x.IsActive);
            // CanSetActive has just confirmed exactly one selected item, so Single finds it.
            var selectedItem = _items.Single(x => x.IsSelected);

            using (BusyIndicatorService())
            {
                try
                {
                    await _eightAxisApplicationService.SetCompensationAsync(selectedItem.ToDto());
                    activeItem?.SetActive(false);
                    selectedItem.SetActive(true);
                    UpdateDeltas();
                }
                catch (Exception e)
                {
                    ShowError(e.Message);
                }
            }
        }

        /// <summary>
        /// The Any check is needed because All over an empty selection would return true.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                if (_items.Any(x => x.IsSelected))
                {
                    return _items.Where(x => x.IsSelected).All(x => !x.IsActive);
                }

                return false;
            }
        }

        /// <summary>
        /// Records are deleted one at a time and each leaves the list only after the service call
        /// returns. If one fails, the earlier ones stay removed, the rest remain and the error is
        /// shown.
        /// </summary>
        public async Task Delete()
        {
            if (!CanDelete) { return; }

            // The snapshot is needed because removing from _items while enumerating the Where over
            // it would throw.
            var toDelete = _items.Where(x => x.IsSelected).ToArray();
            using (BusyIndicatorService())
            {
                try
                {
                    foreach (var itemViewModel in toDelete)
                    {
                        await _eightAxisApplicationService.DeleteCompensationAsync(itemViewModel.Id);
                        _items.Remove(itemViewModel);
                    }
                }
                catch (Exception e)
                {
                    ShowError(e.Message);
                }
            }
        }

        /// <summary>
        /// Asks for a target file; a cancelled dialog, giving a null or empty path, does nothing.
        /// The "8-Axis" text fills the placeholder in the file name resource.
        /// </summary>
        public void ExportLog()
        {
            var initialDirectory = GetFolderPath(SpecialFolder.Personal);
            var fileName = Resources.EightAxisCompensationLogExportLogFileName;
            var fileExtensions = Resources.EightAxisCompensationLogExportLogCSVFileType + " (*.csv)|*.csv";
            var filePath = _fileManager.SelectFileNameAndPath(string.Format(fileName, "8-Axis"), initialDirectory, fileExtensions);
            if (string.IsNullOrEmpty(filePath)) { return; }

            var data = new StringBuilder();
            // Header columns match the field order of ToCommaSeparated.
            data.AppendLine(Resources.EightAxisCompensationLogDateHeader + ","
                                                                         + Resources.EightAxisCompensationLogVerticalErrorHeader + ","
                                                                         + Resources.EightAxisCompensationLogRadialErrorHeader + ","
                                                                         + Resources.EightAxisCompensationLogTangentialErrorHeader + ","
                                                                         + "X,Y,Z,I,J,K");

            foreach (var item in _items) { data.AppendLine(item.ToCommaSeparated()); }

            // On a failed save the user gets an error prompt and the file is not opened.
            if (!_fileManager.SaveFile(filePath, data.ToString()))
            {
                var prompt = new Prompt(Resources.EightAxisCompensationLogExportFileSaveError,
                    PromptCategory.Error);
                _promptManager.ShowPrompt(prompt);
                return;
            }

            _fileManager.OpenFileWithDefaultHandler(filePath);
        }

        /// <summary>
        /// async void, so every awaited call sits inside the try. Otherwise an exception could not
        /// reach a caller and would not be shown.
        /// </summary>
        protected override async void OnActivate()
        {
            using (BusyIndicatorService())
            {
                try
                {
                    DeviceSerialNumber = _eightAxisApplicationService.DeviceSerialNumber;
                    AxisSerialNumber = await _eightAxisApplicationService.GetSerialNumber();
                    var probeDto = await _eightAxisApplicationService.GetActiveProbe();
                    ProbeName = probeDto.OriginalName;
                    var units = AppGlobalSettings.Instance.SelectedLengthUnit;

                    var activeCompensation = await _eightAxisApplicationService.GetActiveCompensationAsync();
                    var compensations = await _eightAxisApplicationService.GetCompensationsAsync();
                    // Cleared before filling so that activating the screen again does not
                    // duplicate records.
                    _items.Clear();
                    foreach (var compensationDto in compensations)
                    {
                        // Each record is compared with the active one; a null active record would
                        // make this throw and end in the error prompt.
                        var active = activeCompensation.Equals(compensationDto);
                        _items.Add(CompensationLogItemViewModel.FromDto(compensationDto, active, units));
                    }

                    UpdateDeltas();
                    // Subscribed only after a load succeeds; OnDeactivate removes the handler.
                    AppGlobalSettings.Instance.PropertyChanged += OnGlobalSettingsPropertyChanged;
                }
                catch (Exception e)
                {
                    ShowError(e.Message);
                }
            }
        }

        private void UpdateDeltas()
        {
            var activeItem = _items.FirstOrDefault(x => x.IsActive);
            if (activeItem == null) { return; }

            // Each item gets its distance from the active centre; nothing happens when no item is
            // active.
            foreach (var item in _items) { activeItem.CalculateDeltas(item); }
        }

        // Helpers
        private BusyIndicator BusyIndicatorService() => new BusyIndicator(_busyIndicatorService);

        private void ShowError(string message)
        {
            _promptManager.ShowPrompt(new Prompt(message, PromptCategory.Error, PromptInputType.Ok, true));
        }

        protected override void OnDeactivate(bool close)
        {
            AppGlobalSettings.Instance.PropertyChanged -= OnGlobalSettingsPropertyChanged;
        }

        /// <summary>
        /// Keeps each item's PropertyChanged handler in step with the collection, so selection
        /// changes update CanSetActive and CanDelete.
        /// </summary>
        private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    e.NewItems.OfType<CompensationLogItemViewModel>()
                        .Apply(x => x.PropertyChanged += OnItemPropertyChanged);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    e.OldItems.OfType<CompensationLogItemViewModel>()
                        .Apply(x => x.PropertyChanged -= OnItemPropertyChanged);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    e.NewItems.OfType<CompensationLogItemViewModel>()
                        .Apply(x => x.PropertyChanged += OnItemPropertyChanged);
                    e.OldItems.OfType<CompensationLogItemViewModel>()
                        .Apply(x => x.PropertyChanged -= OnItemPropertyChanged);
                    break;
            }

            NotifyOfPropertyChange(nameof(CanSetActive));
            NotifyOfPropertyChange(nameof(CanDelete));
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(nameof(CanSetActive));
            NotifyOfPropertyChange(nameof(CanDelete));
        }

        /// <summary>
        /// Only a change of length unit matters; other global settings are ignored.
        /// </summary>
        private void OnGlobalSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(AppGlobalSettings.SelectedLengthUnit)) { return; }

            var units = AppGlobalSettings.Instance.SelectedLengthUnit;
            foreach (var item in _items) { item.DisplayInUnits(units); }
        }
    }
}
