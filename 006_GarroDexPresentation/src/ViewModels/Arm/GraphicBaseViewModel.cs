using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GarroDex.Presentation.Core.ViewModels;
using Velnonor.Ux.DataModels;

namespace GarroDex.Presentation.ViewModels.Arm
{
    /// <summary>
    /// Base of the diagnostics graph screens: the arm being read, the plotted series, the last
    /// point and the axis ranges, units and alarm threshold.
    /// </summary>
    public abstract class GraphicBaseViewModel : DialogViewModelBase
    {
        private List<GraphSeriesViewModel> _seriesList = new List<GraphSeriesViewModel>();
        private ObservableCollection<BreadCrumbItem> _breadCrumbItems;
        private string _deviceSerialNumber;
        private bool _isControlEnable;
        private bool _isLastPointWithinActualRange;
        private double _lastPointX;
        private double _lastPointY;
        private double _boundXMin;
        private double _boundXMax;
        private double _boundYMin;
        private double _boundYMax;
        private double _unitX;
        private double _unitY;
        private double _threshold;

        protected GraphicBaseViewModel()
        {
            InitializeGraphSettings();
        }

        public List<GraphSeriesViewModel> SeriesList
        {
            get { return _seriesList; }
            set { Set(ref _seriesList, value); }
        }

        public ObservableCollection<BreadCrumbItem> BreadCrumbItems
        {
            get { return _breadCrumbItems; }
            set { Set(ref _breadCrumbItems, value); }
        }

        public string DeviceSerialNumber
        {
            get { return _deviceSerialNumber; }
            set { Set(ref _deviceSerialNumber, value); }
        }

        /// <summary>
        /// The readings run, so the screen's controls are enabled.
        /// </summary>
        public bool IsControlEnable
        {
            get { return _isControlEnable; }
            set { Set(ref _isControlEnable, value); }
        }

        public bool WasLoadedSuccessfully { get; private set; }

        /// <summary>
        /// How many points the graph keeps.
        /// </summary>
        public int MaxNumberOfSamples { get; set; }

        /// <summary>
        /// The last point lies inside the range the graph shows.
        /// </summary>
        public bool IsLastPointWithinActualRange
        {
            get { return _isLastPointWithinActualRange; }
            set { Set(ref _isLastPointWithinActualRange, value); }
        }

        public double LastPointX
        {
            get { return _lastPointX; }
            set { Set(ref _lastPointX, value); }
        }

        public double LastPointY
        {
            get { return _lastPointY; }
            set { Set(ref _lastPointY, value); }
        }

        public double BoundXMin
        {
            get { return _boundXMin; }
            set { Set(ref _boundXMin, value); }
        }

        public double BoundXMax
        {
            get { return _boundXMax; }
            set { Set(ref _boundXMax, value); }
        }

        public double BoundYMin
        {
            get { return _boundYMin; }
            set { Set(ref _boundYMin, value); }
        }

        public double BoundYMax
        {
            get { return _boundYMax; }
            set { Set(ref _boundYMax, value); }
        }

        public double UnitX
        {
            get { return _unitX; }
            set { Set(ref _unitX, value); }
        }

        public double UnitY
        {
            get { return _unitY; }
            set { Set(ref _unitY, value); }
        }

        public double Threshold
        {
            get { return _threshold; }
            set { Set(ref _threshold, value); }
        }

        /// <summary>
        /// Starts the readings of the arm; the screen counts as loaded once this succeeds.
        /// </summary>
        public virtual Task<bool> StartReadingData(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {
            DeviceSerialNumber = deviceSerialNumber;
            WasLoadedSuccessfully = true;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sets the series, axis ranges, units and threshold of the graph.
        /// </summary>
        protected virtual void InitializeGraphSettings()
        {
        }
    }

    /// <summary>
    /// Base of the graphs over elapsed time: the chosen time range, its axis settings and how many
    /// samples a series keeps.
    /// </summary>
    public abstract class GraphicElapseTimeBaseViewModel : GraphicBaseViewModel
    {
        private List<Interfaces.ElapsedTimeRangeEnum> _availablElapsedTimeRanges;
        private Interfaces.ElapsedTimeRangeEnum _selectedElapsedTimeRange;
        private double _elapsedTimeAxeMinValue;
        private double _elapsedTimeAxeMaxValue;
        private double _elapsedTimeAxeMajorStep;
        private double _elapsedTimeAxeMinorStep;
        private string _elapsedTimeAxeTitle;
        private string _elapsedTimeAxeBindPropName;

        /// <summary>
        /// The time ranges offered for the time axis.
        /// </summary>
        public List<Interfaces.ElapsedTimeRangeEnum> AvailablElapsedTimeRanges
        {
            get { return _availablElapsedTimeRanges; }
            set { Set(ref _availablElapsedTimeRanges, value); }
        }

        public Interfaces.ElapsedTimeRangeEnum SelectedElapsedTimeRange
        {
            get { return _selectedElapsedTimeRange; }
            set { Set(ref _selectedElapsedTimeRange, value); }
        }

        public double ElapsedTimeAxeMinValue
        {
            get { return _elapsedTimeAxeMinValue; }
            set { Set(ref _elapsedTimeAxeMinValue, value); }
        }

        public double ElapsedTimeAxeMaxValue
        {
            get { return _elapsedTimeAxeMaxValue; }
            set { Set(ref _elapsedTimeAxeMaxValue, value); }
        }

        public double ElapsedTimeAxeMajorStep
        {
            get { return _elapsedTimeAxeMajorStep; }
            set { Set(ref _elapsedTimeAxeMajorStep, value); }
        }

        public double ElapsedTimeAxeMinorStep
        {
            get { return _elapsedTimeAxeMinorStep; }
            set { Set(ref _elapsedTimeAxeMinorStep, value); }
        }

        public string ElapsedTimeAxeTitle
        {
            get { return _elapsedTimeAxeTitle; }
            set { Set(ref _elapsedTimeAxeTitle, value); }
        }

        /// <summary>
        /// The sample property the time axis plots (ElapsedTimeSeconds, …Minutes or …Hours).
        /// </summary>
        public string ElapsedTimeAxeBindPropName
        {
            get { return _elapsedTimeAxeBindPropName; }
            set { Set(ref _elapsedTimeAxeBindPropName, value); }
        }
    }
}
