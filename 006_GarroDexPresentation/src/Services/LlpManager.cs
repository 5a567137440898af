using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.ViewModels.Probe;
using Serilog;

namespace GarroDex.Presentation.Services
{
    [ExcludeFromCodeCoverage]
    public class LlpManager : ILlpManager, IDisposable
    {
        #region Properties

        /// <summary>
        /// The sync context to post the events asynchronously
        /// </summary>
        private readonly SynchronizationContext _synchronizationContext;

        /// <summary>
        /// The device manager
        /// </summary>
        private readonly IDeviceManager _deviceManager;

        /// <summary>
        /// The garrodex interface factory
        /// </summary>
        private readonly GarroDexInterfaceFactory _garroDexInterfaceFactory;

        /// <summary>
        /// The serilog logger
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The laser line probe
        /// </summary>
        private ILaserLineProbe _llp;

        /// <summary>
        /// The width of the preview image
        /// </summary>
        private int _previewImageWidth;

        /// <summary>
        /// The height of the preview image
        /// </summary>
        private int _previewImageHeight;

        /// <summary>
        /// The scale of the image based on the configured width
        /// </summary>
        private double _imageScaleWidth;

        /// <summary>
        /// The scale of the image based on the configured height
        /// </summary>
        private double _imageScaleHeight;

        /// <summary>
        /// The image pixel format
        /// </summary>
        private PixelFormat _imagePixelFormat;

        /// <summary>
        /// The update preview object
        /// </summary>
        private readonly object _updatePreviewImageSize = new object();

        /// <summary>
        /// Defines the refresh delay for the llp arm update
        /// (70ms is the value to reach ~15fps)
        /// </summary>
        private const int UpdateRefreshDelay = 70;

        /// <summary>
        /// The laser line probe arm update refresh timestamp
        /// </summary>
        private DateTime _nextLlpScanArmUpdateTimeStamp = DateTime.Now;

        /// <summary>
        /// Defines if this instance has been disposed
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// The byte count per pixel for the current image
        /// </summary>
        private int _bytesPerPixel;

        /// <summary>
        /// The image data array
        /// </summary>
        private byte[] _imageDataArray;

        #region Events

        /// <summary>
        /// Occurs when the connect to arm is lost.
        /// </summary>
        public event EventHandler<EventArgs<string>> ConnectionToLlpLost;

        /// <summary>
        /// Occurs when the connect to arm is made.
        /// </summary>
        public event EventHandler<EventArgs<string>> ConnectionToLlpRestored;

        /// <summary>
        /// Occurs when there is a preview image update notification.
        /// </summary>
        public event EventHandler<PreviewImageEventArgs> OnPreviewImageUpdate;

        /// <summary>
        /// Occurs when there is an update for the Laser Line Probe
        /// Or the scan arm
        /// </summary>
        public event EventHandler<EventArgs<ILaserLineProbeUpdate>> LaserLineProbeUpdate;

        #endregion

        #region ILlpManager Properties

        /// <summary>
        /// Gets the type of the probe.
        /// </summary>
        /// <value>The type of the probe.</value>
        public ProbeType ProbeType => LlpHelper.ConvertFromVelnonorLlpModelToProbeType(LaserLineProbe.ProbeModel);

        /// <summary>
        /// Gets the serial number of the laser line probe.
        /// </summary>
        /// <value>The serial number of the laser line probe.</value>
        public string LlpSerialNumber { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is laser line probe connected.
        /// </summary>
        /// <value><c>true</c> if this instance is laser line probe connected; otherwise, <c>false</c>.</value>
        public bool IsLlpConnected => LaserLineProbe != null && LaserLineProbe.IsConnected;

        /// <summary>
        /// Gets a value indicating whether this instance is LLP activated.
        /// </summary>
        /// <value><c>true</c> if this instance is LLP activated; otherwise, <c>false</c>.</value>
        public bool IsLlpActive => IsLlpConnected && LaserLineProbe.IsActive;

        /// <summary>
        /// Gets the Minimum LLP exposure (Gray scale).
        /// </summary>
        /// <value>The Minimum LLP Exposure.</value>
        public int MinExposure => IsLlpConnected ? LaserLineProbe.MinExposure : 60;

        /// <summary>
        /// Gets the Maximum LLP exposure (Gray scale).
        /// </summary>
        /// <value>The Maximum LLP Exposure.</value>
        public int MaxExposure => IsLlpConnected ? LaserLineProbe.MaxExposure : 3200;

        /// <summary>
        /// Get the Minimum LLP Color Exposure 
        /// </summary>
        public int MinColorExposure => IsLlpConnected ? LaserLineProbe.MinColorExposure : 100;

        /// <summary>
        /// Get the Maximum LLP Color Exposure
        /// </summary>
        public int MaxColorExposure => IsLlpConnected ? LaserLineProbe.MaxColorExposure : 4000;

        /// <summary>
        /// Gets the LLP Default Color Exposure.
        /// </summary>
        public int DefaultColorExposure => IsLlpConnected ? LaserLineProbe.DefaultColorExposure : 400;

        /// <summary>
        /// Gets the device Color Minimum Brightness.
        /// </summary>
        public int MinColorBrightness => IsLlpConnected ? LaserLineProbe.MinColorBrightness : 0;

        /// <summary>
        /// Gets the device Color Maximum Brightness.
        /// </summary>
        public int MaxColorBrightness => IsLlpConnected ? LaserLineProbe.MaxColorBrightness : 100;

        /// <summary>
        /// Returns the device Color Default Brightness.
        /// </summary>
        public int DefaultColorBrightness => IsLlpConnected ? LaserLineProbe.DefaultColorBrightness : 500;

        /// <summary>
        /// Gets the LLP Color Minimum Max Auto Exposure (using Brightness)
        /// </summary>
        public int MinColorMaxAutoExposure => IsLlpConnected ? LaserLineProbe.MinColorAutoExposure : 100;

        /// <summary>
        /// Gets the LLP Color Maximum Max Auto Exposure (using brightness)
        /// </summary>
        public int MaxColorMaxAutoExposure => IsLlpConnected ? LaserLineProbe.MaxColorAutoExposure : 4000;

        /// <summary>
        /// Gets the LLP Color Default Max Auto Exposure (using brightness)
        /// </summary>
        public int DefaultColorMaxAutoExposure => IsLlpConnected ? LaserLineProbe.DefaultColorAutoExposure : 1000;

        /// <summary>
        /// Gets the LLP Color Minimum Max Gain 
        /// </summary>
        public int MinColorMaxGain => IsLlpConnected ? LaserLineProbe.MinColorGainSupported : 1;

        /// <summary>
        /// Gets the LLP Color Maximum Max Gain
        /// </summary>
        public int MaxColorMaxGain => IsLlpConnected ? LaserLineProbe.MaxColorGainSupported : 5;

        /// <summary>
        /// Gets the LLP Color Default Max Gain
        /// </summary>
        public int DefaultColorMaxGain => IsLlpConnected ? LaserLineProbe.DefaultColorGain : 4;

        /// <summary>
        /// Gets a value indicating whether this instance supports high density.
        /// </summary>
        /// <value><c>true</c> if this instance supports high density; otherwise, <c>false</c>.</value>
        public bool HighDensitySupported => IsLlpConnected && LaserLineProbe.HighDensitySupported;

        /// <summary>
        /// Gets a value indicating whether this instance supports max scan rate.
        /// </summary>
        /// <value><c>true</c> if this instance supports max scan rate; otherwise, <c>false</c>.</value>
        public bool MaxScanRateSupported => IsLlpConnected && LaserLineProbe.MaxScanRateSupported;

        /// <summary>
        /// Gets the Max Scan Rate Increment.
        /// </summary>
        /// <value>The Max Scan Rate Increment.</value>
        public int MaxScanRateIncrement => IsLlpConnected ? LaserLineProbe.MaxScanRateIncrement : 1;

        /// <summary>
        /// Gets the min value for the Max Scan Rate.
        /// </summary>
        /// <value>The min value for the Max Scan Rate.</value>
        public int MinMaxScanRate => IsLlpConnected ? LaserLineProbe.MinMaxScanRate : 250;

        /// <summary>
        /// Gets the max value for the Max Scan Rate.
        /// </summary>
        /// <value>The max value for the Max Scan Rate.</value>
        public int MaxMaxScanRate => IsLlpConnected ? LaserLineProbe.MaxMaxScanRate : 600;

        /// <summary>
        /// Gets a value indicating whether this instance supports Dark and Shiny surface mode.
        /// </summary>
        /// <value><c>true</c> if this instance supports Dark and Shiny surface mode; otherwise, <c>false</c>.</value>
        public bool DarkAndShinyModeSupported => IsLlpConnected && LaserLineProbe.DarkAndShinyModeSupported;

        /// <summary>
        /// Gets the minimum width of the precision window.
        /// </summary>
        /// <value>The minimum width of the precision window.</value>
        public double PrecisionWindowMinWidth => IsLlpConnected ? LaserLineProbe.MinWindowingColumnWidth * _imageScaleWidth : 0;

        /// <summary>
        /// Gets the minimum height of the precision window.
        /// </summary>
        /// <value>The minimum height of the precision window.</value>
        public double PrecisionWindowMinHeight => IsLlpConnected ? LaserLineProbe.MinWindowingRowWidth * _imageScaleHeight : 0;

        /// <summary>
        /// Gets a value indicating whether this instance is Color mode is available.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is Color mode is available; otherwise, <c>false</c>.
        /// </value>
        public bool IsColorAvailable => IsLlpConnected && LaserLineProbe.IsColorModeAvailable;

        #endregion

        /// <summary>
        /// Gets or sets the laser line probe.
        /// </summary>
        /// <value>The laser line probe.</value>
        private ILaserLineProbe LaserLineProbe
        {
            get { return _llp; }
            set
            {
                // Old handlers are detached from the previous probe so events from it stop
                // reaching this manager. All three handlers are removed, whichever preview mode
                // was active.
                if (_llp != null)
                {
                    _llp.LaserLineProbeUpdate -= GarroDexEventsSourceOnOnVelnonorScanArmUpdate;
                    _llp.ImageUpdate -= OnGarroDexEventsImageUpdate;
                    _llp.CogUpdate -= OnGarroDexEventsCogUpdate;
                }

                _llp = value;

                // Only the status update is attached here. Image and cog handlers are attached
                // later by the EnablePreviewImage methods, depending on the preview mode.
                if (_llp != null)
                {
                    _llp.LaserLineProbeUpdate += GarroDexEventsSourceOnOnVelnonorScanArmUpdate;
                }
            }
        }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LlpManager" /> class.
        /// </summary>
        /// <param name="deviceManager">The device manager.</param>
        /// <param name="garroDexInterfaceFactory">The garrodex interface factory.</param>
        public LlpManager(IDeviceManager deviceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _deviceManager = deviceManager;
            _garroDexInterfaceFactory = garroDexInterfaceFactory;
            // All events are posted to the context captured here, so the instance must be created
            // on the thread that should receive them, normally the UI thread.
            _synchronizationContext = SynchronizationContext.Current;
            _logger = Log.ForContext<LlpManager>();
        }

        #endregion

        #region Methods

        #region ILlpManager Methods

        /// <summary>
        /// Set the llp object using a specific serial number
        /// </summary>
        /// <param name="llpSerialNumber">LLP serial number</param>
        public async Task LoadLlp(string llpSerialNumber)
        {
            // -1 stays if the result callback never runs, and that case is reported as "not
            // detected". 0 means the device answered that no probe is attached.
            int isLlpConnected = -1;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _deviceManager.Device.IsLaserLineProbeConnected(); },
                taskResult => { isLlpConnected = taskResult; });

            if (isLlpConnected == -1)
            {
                _logger.Error("The LLP was not detected.");
                throw new Exception(Resources.ProbeManager_ErrorLlpNotFound);
            }
            else if (isLlpConnected == 0)
            {
                _logger.Error("No LLP is connected to the device.");
                throw new Exception(Resources.ProbeManager_NoLlpConnected);
            }

            ILaserLineProbe currentActiveLlp = null;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _deviceManager.Device.GetLaserLineProbe(); },
                taskResult => { currentActiveLlp = taskResult; });

            if (currentActiveLlp == null || !currentActiveLlp.IsConnected)
            {
                _logger.Error("No LLP is connected to the device.");
                throw new Exception(Resources.ProbeManager_NoLlpConnected);
            }

            // The probe found on the device must be the one requested. A different serial number
            // is treated as not connected.
            if (!currentActiveLlp.SerialNumber.Equals(llpSerialNumber))
            {
                _logger.Error("The LLP is not connected.");
                throw new Exception(Resources.ProbeManager_LlpIsNotConnected);
            }

            if (!currentActiveLlp.IsActive)
            {
                _logger.Error("The LLP is not active.");
                throw new Exception(Resources.ProbeManager_LlpIsNotActive);
            }

            // The probe is assigned only after every check passes, so a failed load leaves the
            // previous state untouched.
            LaserLineProbe = currentActiveLlp;
            LlpSerialNumber = llpSerialNumber;

            // Reconnect and disconnect tracking starts only once a probe has been loaded.
            _deviceManager.ConnectionToSelectedDeviceRestored += DeviceManagerConnectionToSelectedDeviceRestored;
            _deviceManager.LaserLineProbeConnected += GarroDexEventsOnVelnonorScannerConnect;
            _deviceManager.LaserLineProbeDisconnected += GarroDexEventsManagerOnOnVelnonorScannerDisconnect;

            _imagePixelFormat = LlpHelper.PreviewImageFormat;
            _previewImageWidth = LlpHelper.PreviewImageWidthForCogCount(LaserLineProbe.ProbeModel);
            _previewImageHeight = LlpHelper.PreviewImageHeightForCogCount(LaserLineProbe.ProbeModel);
            _imageScaleWidth = 1.0d;
            _imageScaleHeight = 1.0d;
            // Only 3- and 4-byte formats are supported, because the drawing code writes the blue,
            // green and red bytes of each pixel directly.
            if (_imagePixelFormat == PixelFormats.Bgr24)
            {
                _bytesPerPixel = 3;
            }
            else if (_imagePixelFormat == PixelFormats.Bgra32)
            {
                _bytesPerPixel = 4;
            }
            else
            {
                throw new NotSupportedException("Pixel format " + _imagePixelFormat + " not supported");
            }

            // The starting buffer uses the model's full preview size at scale 1. Example: 640 x
            // 480 x 4 = 1228800 bytes for Bgra32.
            _imageDataArray = new byte[_previewImageWidth * _previewImageHeight * _bytesPerPixel];
        }

        /// <summary>
        /// Undo changes made to the specified probe model properties.
        /// </summary>
        /// <param name="initialLlpModel">The initial Llp model.</param>
        /// <param name="newLlpModel">The new Llp model.</param>
        /// <returns><c>True</c> if the properties changes were undone. Otherwise, <c>false</c>.</returns>
        public async Task<bool> UndoLlpPropertiesChanges(LaserLineProbeBaseModel initialLlpModel, LaserLineProbeBaseModel newLlpModel)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            // Each model has its own model class. initialLlpModel must be of the matching type,
            // otherwise the cast throws InvalidCastException. A model not listed leaves
            // operationResult false.
            switch (LaserLineProbe.ProbeModel)
            {
                case VelnonorLaserLineProbeModel.LaserLineV1:
                    await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                    {
                        bool undoPropertiesChanges = true;
                        LaserLineV1ProbeModel llpModel = (LaserLineV1ProbeModel)initialLlpModel;

                        if (LaserLineProbe.IsRangeFinderEnabled != llpModel.RangeFinderOnOff)
                        {
                            undoPropertiesChanges = LaserLineProbe.EnableRangeFinder(llpModel.RangeFinderOnOff);
                        }

                        return undoPropertiesChanges;
                    }, taskResult => { operationResult = taskResult; });
                    break;

                case VelnonorLaserLineProbeModel.LaserLineV2:
                    await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                    {
                        bool undoPropertiesChanges = true;
                        LaserLineV2ProbeModel llpModel = (LaserLineV2ProbeModel)initialLlpModel;

                        if (LaserLineProbe.IsRangeFinderEnabled != llpModel.RangeFinderOnOff)
                        {
                            undoPropertiesChanges = LaserLineProbe.EnableRangeFinder(llpModel.RangeFinderOnOff);
                        }

                        // Each step runs only if the previous one succeeded, so the first device
                        // failure stops the rollback and is returned as false.
                        if (undoPropertiesChanges && LaserLineProbe.IsHighAccuracyEnabled != llpModel.HighAccuracyMode)
                        {
                            undoPropertiesChanges = LaserLineProbe.SetPrecisionMode(llpModel.HighAccuracyMode
                                                                                        ? PrecisionMode.High
                                                                                        : PrecisionMode.Standard,
                                                                                    null);
                        }

                        return undoPropertiesChanges;
                    }, taskResult => { operationResult = taskResult; });
                    break;

                case VelnonorLaserLineProbeModel.LaserLine3D:
                    await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                    {
                        bool undoPropertiesChanges = true;
                        LaserLineV3ProbeModel llpModel = (LaserLineV3ProbeModel)initialLlpModel;

                        if (LaserLineProbe.IsRangeFinderEnabled != llpModel.RangeFinderOnOff)
                        {
                            undoPropertiesChanges = LaserLineProbe.EnableRangeFinder(llpModel.RangeFinderOnOff);
                        }

                        if (undoPropertiesChanges && LaserLineProbe.IsHighAccuracyEnabled != llpModel.HighAccuracyMode)
                        {
                            undoPropertiesChanges = LaserLineProbe.SetPrecisionMode(llpModel.HighAccuracyMode
                                                                                        ? PrecisionMode.High
                                                                                        : PrecisionMode.Standard,
                                                                                    null);
                        }

                        return undoPropertiesChanges;
                    }, taskResult => { operationResult = taskResult; });
                    break;

                case VelnonorLaserLineProbeModel.LaserLine3Dv2:
                    await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                    {
                        bool undoPropertiesChanges = true;
                        LaserLineV4ProbeModel llpModel = (LaserLineV4ProbeModel)initialLlpModel;

                        if (LaserLineProbe.IsRangeFinderEnabled != llpModel.RangeFinderOnOff)
                        {
                            undoPropertiesChanges = LaserLineProbe.EnableRangeFinder(llpModel.RangeFinderOnOff);
                        }

                        if (undoPropertiesChanges && LaserLineProbe.IsHighAccuracyEnabled != llpModel.HighAccuracyMode)
                        {
                            undoPropertiesChanges = LaserLineProbe.SetPrecisionMode(llpModel.HighAccuracyMode
                                                                                        ? PrecisionMode.High
                                                                                        : PrecisionMode.Standard,
                                                                                    null);
                        }

                        return undoPropertiesChanges;
                    }, taskResult => { operationResult = taskResult; });
                    break;

                case VelnonorLaserLineProbeModel.LaserLine3Dv2Hd50:
                    await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                    {
                        bool undoPropertiesChanges = true;
                        LaserLineV5ProbeModel llpModel = (LaserLineV5ProbeModel)initialLlpModel;

                        if (LaserLineProbe.IsRangeFinderEnabled != llpModel.RangeFinderOnOff)
                        {
                            undoPropertiesChanges = LaserLineProbe.EnableRangeFinder(llpModel.RangeFinderOnOff);
                        }

                        if (undoPropertiesChanges && LaserLineProbe.IsHighAccuracyEnabled != llpModel.HighAccuracyMode)
                        {
                            undoPropertiesChanges = LaserLineProbe.SetPrecisionMode(llpModel.HighAccuracyMode
                                                                                        ? PrecisionMode.High
                                                                                        : PrecisionMode.Standard,
                                                                                    null);
                        }

                        return undoPropertiesChanges;
                    }, taskResult => { operationResult = taskResult; });
                    break;

                case VelnonorLaserLineProbeModel.CmmBlackWithVisibleLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithVisibleLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackWithRedLightBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithRedLightBox:
                case VelnonorLaserLineProbeModel.CmmBlackWithClassTwoLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithClassTwoLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithRedLightProbeUnit:
                case VelnonorLaserLineProbeModel.CmmBlackWithRedLightProbeUnit:
                    await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                    {
                        bool undoPropertiesChanges = true;
                        LaserLineV6ProbeModel llpModel = (LaserLineV6ProbeModel)initialLlpModel;

                        if (LaserLineProbe.IsRangeFinderEnabled != llpModel.RangeFinderOnOff)
                        {
                            undoPropertiesChanges = LaserLineProbe.EnableRangeFinder(llpModel.RangeFinderOnOff);
                        }

                        // The mode is restored first, with the window passed only in Window mode.
                        // The following check then corrects the window if the mode already matched
                        // but the window changed.
                        if (undoPropertiesChanges && LaserLineProbe.GetPrecisionMode() != llpModel.PrecisionMode)
                        {
                            undoPropertiesChanges = LaserLineProbe.SetPrecisionMode(llpModel.PrecisionMode,
                                                                                    llpModel.PrecisionMode == PrecisionMode.Window
                                                                                        ? llpModel.PrecisionWindow
                                                                                        : null);
                        }

                        // PrecisionWindowEquals returns false when either side is null, so a null
                        // window from the device always causes the window to be sent again.
                        if (undoPropertiesChanges && LaserLineProbe.GetPrecisionMode() == PrecisionMode.Window && !PrecisionWindowEquals(LaserLineProbe.GetPrecisionWindow(), llpModel.PrecisionWindow))
                        {
                            undoPropertiesChanges = LaserLineProbe.SetPrecisionMode(llpModel.PrecisionMode, llpModel.PrecisionWindow);
                        }

                        if (undoPropertiesChanges && LaserLineProbe.IsRangeFinderLaserEnabled != llpModel.RangeFinderLaserOnOff)
                        {
                            undoPropertiesChanges = LaserLineProbe.EnableRangeFinderLaser(llpModel.RangeFinderLaserOnOff);
                        }

                        // The scan mode is restored only for this one model.
                        if (undoPropertiesChanges && LaserLineProbe.ProbeModel == VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithRedLightProbeUnit && LaserLineProbe.Mode != llpModel.Mode)
                        {
                            undoPropertiesChanges = LaserLineProbe.SetMode(llpModel.Mode);
                        }

                        return undoPropertiesChanges;
                    }, taskResult => { operationResult = taskResult; });
                    break;
            }

            // Apply the Custom settings when the llp settings are modified between presses of the Cancel button and the LLP Pane is re-entered.
            if (operationResult && initialLlpModel.CustomSetting != newLlpModel.CustomSetting)
            {
                await SetSettingOnLlp(initialLlpModel.CustomSetting);
            }

            return operationResult;
        }

        /// <summary>
        /// Two windows match only when both are non-null and all four edges are equal. Two nulls do
        /// not match.
        /// </summary>
        private static bool PrecisionWindowEquals(PrecisionWindow x, PrecisionWindow y)
        {
            return x != null && y != null &&
                   x.Left == y.Left && x.Top == y.Top && x.Right == y.Right && x.Bottom == y.Bottom;
        }

        /// <summary>
        /// Sets the laser line probe Max Scan Rate.
        /// </summary>
        /// <param name="maxScanRate">The Max Scan Rate.</param>
        public async Task SetLlpMaxScanRate(int maxScanRate)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetMaxScanRate(maxScanRate),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to set Max Scan Rate {maxScanRate}");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Turns On/Off the laser line probe Dark and Shiny surface mode
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> Turns On the Dark and Shiny surface mode. Otherwise, turns Off.</param>
        public async Task SetDarkAndShinyMode(bool enabled)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetDarkAndShinyMode(enabled),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to {(enabled ? "enable" : "disable")} Dark and Shiny mode");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Gets the precision window.
        /// </summary>
        /// <returns>The precision window.</returns>
        public async Task<PrecisionWindow> GetPrecisionWindow()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            PrecisionWindow precisionWindow = null;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.GetPrecisionWindow(),
                taskResult => { precisionWindow = taskResult; });

            // If the device returns null, the full sensor window from GetMaxPrecisionWindow is
            // used instead of failing.
            if (precisionWindow == null)
            {
                _logger.Warning("Failed to get precision window. Returning default window.");

                precisionWindow = GetMaxPrecisionWindow();
            }

            return precisionWindow;
        }

        /// <summary>
        /// Gets the precision mode
        /// </summary>
        /// <returns>The precision mode</returns>
        public async Task<PrecisionMode> GetPrecisionMode()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            // Standard is returned if the result callback never runs.
            PrecisionMode precisionMode = PrecisionMode.Standard;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.GetPrecisionMode(),
                taskResult => { precisionMode = taskResult; });

            return precisionMode;
        }

        /// <summary>
        /// Sets the precision mode
        /// </summary>
        public async Task SetPrecisionMode(PrecisionMode mode, PrecisionWindow window = null)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetPrecisionMode(mode, window),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to set precision mode {mode}.");

                throw new ApplicationException(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// This is the full cog area, from (0,0) to the maximum column and row widths, in probe
        /// pixels. It needs a loaded probe and does no validation.
        /// </summary>
        public PrecisionWindow GetMaxPrecisionWindow()
        {
            return new PrecisionWindow
            {
                Left = 0,
                Top = 0,
                Right = LaserLineProbe.MaxCogColumnWidth,
                Bottom = LaserLineProbe.MaxCogRowWidth
            };
        }

        /// <summary>
        /// Get the list of LLP settings.
        /// </summary>
        /// <returns>The list of LLP settings.</returns>
        public async Task<List<LlpBaseSettingModel>> LoadLlpSettings()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            ILaserLineProbeSettings[] settingsList = null;
            // A failed call and a null list are both treated as a load error. An empty list is
            // valid and gives an empty result.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.GetSettingsList(),
                taskResult => { settingsList = taskResult; }) || settingsList == null)
            {
                _logger.Error("An error occurred while loading LLP settings.");

                throw new Exception(Resources.LlpSettings_ErrorOnLoad);
            }

            List<LlpBaseSettingModel> llpSettings = new List<LlpBaseSettingModel>();

            // Each model maps to its own setting model type. For a model not listed, an empty list
            // is returned.
            switch (LaserLineProbe.ProbeModel)
            {
                case VelnonorLaserLineProbeModel.LaserLineV1:
                    // ReSharper disable once AssignNullToNotNullAttribute
                    llpSettings.AddRange(settingsList.Select(setting => SdkEntityMapper.Instance.Mapper.Map<LlpV1SettingModel>(setting)));
                    break;

                case VelnonorLaserLineProbeModel.LaserLineV2:
                    // ReSharper disable once AssignNullToNotNullAttribute
                    llpSettings.AddRange(settingsList.Select(setting => SdkEntityMapper.Instance.Mapper.Map<LlpV2SettingModel>(setting)));
                    break;

                case VelnonorLaserLineProbeModel.LaserLine3D:
                    // ReSharper disable once AssignNullToNotNullAttribute
                    llpSettings.AddRange(settingsList.Select(setting => SdkEntityMapper.Instance.Mapper.Map<LlpV3SettingModel>(setting)));
                    break;

                case VelnonorLaserLineProbeModel.LaserLine3Dv2:
                    // ReSharper disable once AssignNullToNotNullAttribute
                    llpSettings.AddRange(settingsList.Select(setting => SdkEntityMapper.Instance.Mapper.Map<LlpV4SettingModel>(setting)));
                    break;

                case VelnonorLaserLineProbeModel.LaserLine3Dv2Hd50:
                    // ReSharper disable once AssignNullToNotNullAttribute
                    llpSettings.AddRange(settingsList.Select(setting => SdkEntityMapper.Instance.Mapper.Map<LlpV5SettingModel>(setting)));
                    break;
                case VelnonorLaserLineProbeModel.CmmBlackWithVisibleLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithVisibleLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackWithRedLightBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithRedLightBox:
                case VelnonorLaserLineProbeModel.CmmBlackWithClassTwoLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithClassTwoLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithRedLightProbeUnit:
                case VelnonorLaserLineProbeModel.CmmBlackWithRedLightProbeUnit:
                    // ReSharper disable once AssignNullToNotNullAttribute
                    llpSettings.AddRange(settingsList.Select(setting => SdkEntityMapper.Instance.Mapper.Map<LlpV6SettingModel>(setting)));
                    break;
            }

            return llpSettings;
        }

        /// <summary>
        /// Save the specified LLP model to the LLP settings list.
        /// </summary>
        /// <param name="llpSettingModel">The llp model.</param>
        /// <returns>The save succeeded.</returns>
        public async Task<bool> SaveNewLlpSetting(LlpBaseSettingModel llpSettingModel)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();
            // The name check runs before anything is sent, so a duplicate name (ignoring case)
            // throws and nothing is added.
            await EnsureSettingNameIsValid(llpSettingModel, true);
            ILaserLineProbeSettings convertedLlpSettingModel = SdkEntityMapper.Instance.Mapper.Map(llpSettingModel, _garroDexInterfaceFactory.CreateILaserLineProbeSettings());
            // Id -1 marks the setting as new. The real id comes from the device and is read back
            // below.
            convertedLlpSettingModel.Id = -1;

            bool operationResult = false;

            // Only a failed call throws here. The bool returned by AddSetting is not checked;
            // success is confirmed by finding the name in the reloaded list.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.AddSetting(convertedLlpSettingModel),
                taskResult => { operationResult = taskResult; }))
            {
                _logger.Error("An error occurred while setting save.");

                throw new Exception(Resources.LlpSettings_ErrorOnSaveSetting);
            }

            ILaserLineProbeSettings[] settingsList = null;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.GetSettingsList(),
                taskResult => { settingsList = taskResult; }) || settingsList == null)
            {
                _logger.Error("An error occurred while loading LLP settings.");

                throw new Exception(Resources.LlpSettings_ErrorOnSaveSetting);
            }

            // The saved setting is found again by name, ignoring case, to get its id. This relies
            // on names being unique, which EnsureSettingNameIsValid enforces.
            ILaserLineProbeSettings addedSetting = settingsList.FirstOrDefault(x => string.Equals(x.SettingName, llpSettingModel.Name, StringComparison.InvariantCultureIgnoreCase));

            if (addedSetting == null)
            {
                _logger.Error("Recently saved setting with name {SettingName} was not found.", llpSettingModel.Name);
                throw new Exception(Resources.LlpSettings_ErrorOnSaveSetting);
            }

            // After a save, the model carries the device id, and OriginalName matches Name so
            // later renames and deletes know the stored name.
            llpSettingModel.Id = addedSetting.Id;
            llpSettingModel.OriginalName = llpSettingModel.Name;

            return true;
        }

        /// <summary>
        /// Update the specified LLP model from the LLP settings list.
        /// </summary>
        /// <param name="llpSettingModel">The LLP model.</param>
        /// <returns>The update succeeded.</returns>
        public async Task<bool> UpdateLlpSetting(LlpBaseSettingModel llpSettingModel)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            await EnsureSettingNameIsValid(llpSettingModel, false);

            ILaserLineProbeSettings convertedLlpSettingModel = SdkEntityMapper.Instance.Mapper.Map(llpSettingModel, _garroDexInterfaceFactory.CreateILaserLineProbeSettings());

            bool operationResult = false;

            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EditSetting(convertedLlpSettingModel),
                taskResult => { operationResult = taskResult; }))
            {
                _logger.Error("An error occurred while setting update.");

                throw new Exception(Resources.LlpSettings_ErrorOnUpdateSetting);
            }

            // OriginalName moves to the new name only when the device accepted the edit. On a
            // false result, the old name stays the key.
            if (operationResult)
            {
                llpSettingModel.OriginalName = llpSettingModel.Name;
            }

            return operationResult;
        }

        /// <summary>
        /// Delete the specified LLP model from the LLP settings list.
        /// </summary>
        /// <param name="llpSettingModel">The llp model.</param>
        /// <returns>The delete succeeded.</returns>
        public async Task<bool> DeleteLlpSetting(LlpBaseSettingModel llpSettingModel)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            ILaserLineProbeSettings convertedLlpSettingModel = SdkEntityMapper.Instance.Mapper.Map(llpSettingModel, _garroDexInterfaceFactory.CreateILaserLineProbeSettings());
            // Deletion uses the name stored on the device, because Name may have been edited since
            // it was loaded.
            convertedLlpSettingModel.SettingName = llpSettingModel.OriginalName;

            bool operationResult = false;

            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.DeleteSetting(convertedLlpSettingModel),
                taskResult => { operationResult = taskResult; }))
            {
                _logger.Error("An error occurred while setting delete.");

                throw new Exception(Resources.LlpSettings_ErrorOnDeleteSetting);
            }

            return operationResult;
        }

        /// <summary>
        /// Executes the auto adjust operation and updating Llp's settings.
        /// </summary>
        /// <returns>The <see cref="Task"/> containing the <see cref="LlpBaseSettingModel"/> with all the updated Llp's settings.</returns>
        public async Task<LlpBaseSettingModel> AutoUpdateLlpSetting()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            var autoUpdateFinishedTcs = new TaskCompletionSource<bool>();

            // The completion event reports the outcome of the whole auto-setting run. That outcome
            // becomes the awaited result below.
            EventHandler<AutoLaserLineProbeSettingsUpdateEventArgs> autoUpdateFinishedHandler = (sender, args) =>
            {
                // Output success if Llp's properties are updated or full process was interrupted.
                autoUpdateFinishedTcs.SetResult(args.Success);
            };

            // The handler is attached before the run starts, so a completion raised right away
            // isn't missed.
            LaserLineProbe.AutoLaserLineProbeSettingsUpdate += autoUpdateFinishedHandler;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableAutoLLPSettings(), taskResult => { operationResult = taskResult; }))
            {
                _logger.Error("An error occurred while starting auto update process on Llp.");
                throw new Exception(Resources.LlpSettings_ErrorOnAutoUpdateSetting);
            }

            // This waits for the device's completion event, not for the start call.
            var updateProcessResult = await autoUpdateFinishedTcs.Task;
            LaserLineProbe.AutoLaserLineProbeSettingsUpdate -= autoUpdateFinishedHandler;

            // A failed run returns an empty model of the probe's setting type instead of throwing;
            // the caller must tell it apart from real values. After a run, the probe's settings.
            var currentSettings = GetCurrentLlpSetting();
            return updateProcessResult ? currentSettings : currentSettings.CreateEmptyModel();
        }

        /// <summary>
        /// Gets the current LLP settings.
        /// </summary>
        /// <returns>The current LLP settings.</returns>
        public LlpBaseSettingModel GetCurrentLlpSetting()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            // Get the current settings and map them to the model.
            LlpBaseSettingModel currentSettings = null;

            switch (LaserLineProbe.ProbeModel)
            {
                case VelnonorLaserLineProbeModel.LaserLineV1:
                    currentSettings = SdkEntityMapper.Instance.Mapper.Map<LlpV1SettingModel>(LaserLineProbe);
                    break;

                case VelnonorLaserLineProbeModel.LaserLineV2:
                    currentSettings = SdkEntityMapper.Instance.Mapper.Map<LlpV2SettingModel>(LaserLineProbe);
                    break;

                case VelnonorLaserLineProbeModel.LaserLine3D:
                    currentSettings = SdkEntityMapper.Instance.Mapper.Map<LlpV3SettingModel>(LaserLineProbe);
                    break;

                case VelnonorLaserLineProbeModel.LaserLine3Dv2:
                    currentSettings = SdkEntityMapper.Instance.Mapper.Map<LlpV4SettingModel>(LaserLineProbe);
                    break;

                case VelnonorLaserLineProbeModel.LaserLine3Dv2Hd50:
                    currentSettings = SdkEntityMapper.Instance.Mapper.Map<LlpV5SettingModel>(LaserLineProbe);
                    break;
                case VelnonorLaserLineProbeModel.CmmBlackWithVisibleLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithVisibleLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackWithRedLightBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithRedLightBox:
                case VelnonorLaserLineProbeModel.CmmBlackWithClassTwoLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithClassTwoLaserBox:
                case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithRedLightProbeUnit:
                case VelnonorLaserLineProbeModel.CmmBlackWithRedLightProbeUnit:
                    currentSettings = SdkEntityMapper.Instance.Mapper.Map<LlpV6SettingModel>(LaserLineProbe);
                    break;
            }

            // A model not listed leaves currentSettings null, and that is reported as an operation
            // error.
            if (currentSettings == null)
            {
                _logger.Error("An error occurred while executing an LLP operation.");

                throw new Exception(Resources.ProbeManager_LlpErrorExecutingOperation);
            }

            // The live device state is presented as the default-named custom setting, not as a
            // stored preset.
            currentSettings.OriginalName = Resources.LlpDefaultSettingName;
            currentSettings.Name = Resources.LlpDefaultSettingName;
            currentSettings.IsCustomSetting = true;

            return currentSettings;
        }

        /// <summary>
        /// Configure LLP to Custom Settings
        /// </summary>
        /// <param name="llpSetting">Custom Settings.</param>
        public async Task SetSettingOnLlp(LlpBaseSettingModel llpSetting)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            ILaserLineProbeSettings llpSettings = SdkEntityMapper.Instance.Mapper.Map(llpSetting, _garroDexInterfaceFactory.CreateILaserLineProbeSettings());

            bool operationResult = false;

            // The shared camera parameters are applied first for every model. The model-specific
            // steps below run only if that succeeds.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetCameraInfo(llpSettings.ScanRate,
                                                                                            llpSettings.ScanDensity,
                                                                                            llpSettings.Algorithm,
                                                                                            llpSettings.LowThreshold,
                                                                                            llpSettings.WidthThreshold,
                                                                                            llpSettings.HighThreshold,
                                                                                            0,
                                                                                            true,
                                                                                            llpSettings.Exposure),
                taskResult => { operationResult = taskResult; });

            if (operationResult)
            {
                switch (LaserLineProbe.ProbeModel)
                {
                    case VelnonorLaserLineProbeModel.LaserLine3Dv2Hd50:
                        // The result is reset so that it reflects the model-specific steps. If
                        // their callback never runs, the method reports failure.
                        operationResult = false;
                        await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                        {
                            bool updateSettings = true;

                            if (LaserLineProbe.LaserIntensity != llpSettings.LaserIntensity)
                            {
                                updateSettings = LaserLineProbe.SetLaserIntensity(llpSettings.LaserIntensity);
                            }

                            // The reflection filter is touched only after the laser intensity step
                            // succeeded.
                            if (updateSettings)
                            {
                                if (LaserLineProbe.ReflectionFilterOn != llpSettings.ReflectionFilterOn)
                                {
                                    updateSettings = LaserLineProbe.EnableReflectionFilter(llpSettings.ReflectionFilterOn);
                                }

                                // The filter value is sent only while the filter is on. A value
                                // stored for a disabled filter is ignored.
                                if (updateSettings && llpSettings.ReflectionFilterOn)
                                {
                                    if (LaserLineProbe.ReflectionFilter != llpSettings.ReflectionFilter)
                                    {
                                        updateSettings = LaserLineProbe.SetReflectionFilter(llpSettings.ReflectionFilter);
                                    }
                                }
                            }

                            return updateSettings;
                        }, taskResult => { operationResult = taskResult; });
                        break;

                    case VelnonorLaserLineProbeModel.CmmBlackWithVisibleLaserBox:
                    case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithVisibleLaserBox:
                    case VelnonorLaserLineProbeModel.CmmBlackWithRedLightBox:
                    case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithRedLightBox:
                    case VelnonorLaserLineProbeModel.CmmBlackWithClassTwoLaserBox:
                    case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithClassTwoLaserBox:
                    case VelnonorLaserLineProbeModel.CmmBlackOrWhiteWithRedLightProbeUnit:
                    case VelnonorLaserLineProbeModel.CmmBlackWithRedLightProbeUnit:
                        operationResult = false;
                        await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                        {
                            bool updateSettings = true;

                            if (LaserLineProbe.ReflectionFilterOn != llpSettings.ReflectionFilterOn)
                            {
                                updateSettings = LaserLineProbe.EnableReflectionFilter(llpSettings.ReflectionFilterOn);
                            }

                            if (updateSettings && llpSettings.ReflectionFilterOn)
                            {
                                if (LaserLineProbe.ReflectionFilter != llpSettings.ReflectionFilter)
                                {
                                    updateSettings = LaserLineProbe.SetReflectionFilter(llpSettings.ReflectionFilter);
                                }
                            }

                            if (updateSettings)
                            {
                                if (LaserLineProbe.MovementFilterOn != llpSettings.MovementFilterOn)
                                {
                                    updateSettings = LaserLineProbe.EnableMovementFilter(llpSettings.MovementFilterOn);
                                }

                                if (updateSettings && llpSettings.MovementFilterOn)
                                {
                                    // MovementFilter is a double, so an exact difference above
                                    // double.Epsilon counts as a change.
                                    if (Math.Abs(LaserLineProbe.MovementFilter - llpSettings.MovementFilter) > double.Epsilon)
                                    {
                                        updateSettings = LaserLineProbe.SetMovementFilter(llpSettings.MovementFilter);
                                    }
                                }
                            }

                            // Optional features are written only when the probe reports support
                            // for them, so presets taken from other probes don't fail on them.
                            if (updateSettings && LaserLineProbe.HighDensitySupported)
                            {
                                // Update only high density.

                                if (LaserLineProbe.HighDensityOn != llpSettings.HighDensityOn)
                                {
                                    updateSettings = LaserLineProbe.EnableHighDensityMode(llpSettings.HighDensityOn);
                                }
                            }

                            if (updateSettings && LaserLineProbe.MaxScanRateSupported)
                            {
                                if (LaserLineProbe.MaxScanRate != llpSettings.MaxScanRate)
                                {
                                    updateSettings = LaserLineProbe.SetMaxScanRate(llpSettings.MaxScanRate);
                                }
                            }

                            if (updateSettings && LaserLineProbe.DarkAndShinyModeSupported)
                            {
                                if (LaserLineProbe.DarkAndShinyMode != llpSettings.DarkAndShinyMode)
                                {
                                    updateSettings = LaserLineProbe.SetDarkAndShinyMode(llpSettings.DarkAndShinyMode);
                                }
                            }

                            return updateSettings;
                        }, taskResult => { operationResult = taskResult; });
                        break;
                }
            }

            // For models other than the two listed, only the camera parameters step decides the
            // result.
            if (!operationResult)
            {
                _logger.Error("An error occurred while updating LLP settings.");

                throw new Exception(Resources.ProbeManager_ErrorUpdatingLlpSettings);
            }
        }

        /// <summary>
        /// Converts the from input measurement unit (pixels) to UI (inches).
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns>System.Double[].</returns>
        public Rect ConvertFrom(PrecisionWindow window)
        {
            // Converts probe pixels to preview coordinates. At a scale of 0.5, a window from 100
            // to 300 columns becomes X 50 and width 100.
            return new Rect(window.Left * _imageScaleWidth, // X offset (left side)
                            window.Top * _imageScaleHeight, // Y offset (top side)
                            (window.Right - window.Left) * _imageScaleWidth, // Width
                            (window.Bottom - window.Top) * _imageScaleHeight); // Height
        }

        /// <summary>
        /// Converts the UI (inches) to output measurement unit (pixels).
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns>System.String.</returns>
        public PrecisionWindow ConvertFrom(Rect window)
        {
            // Preview coordinates are divided back to probe pixels and truncated toward zero. At a
            // scale of 0.5, a left edge of 50.9 becomes 101.
            return new PrecisionWindow
            {
                Left = (int)(window.Left / _imageScaleWidth),
                Top = (int)(window.Top / _imageScaleHeight),
                Right = (int)(window.Right / _imageScaleWidth),
                Bottom = (int)(window.Bottom / _imageScaleHeight)
            };
        }

        /// <summary>
        /// Sets the laser line probe range finder.
        /// </summary>
        /// <param name="isRangeFinderOn">if set to <c>true</c> when range finder is on.</param>
        public async Task SetLlpRangeFinder(bool isRangeFinderOn)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableRangeFinder(isRangeFinderOn),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to {(isRangeFinderOn ? "enable" : "disable")} Range Finder");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Sets the LLP laser status used by the LLP range finder.
        /// </summary>
        /// <param name="isRangeFinderLaserEnabled">if set to <c>true</c> when range finder laser is enabled.</param>
        public async Task SetLlpRangeFinderLaser(bool isRangeFinderLaserEnabled)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableRangeFinderLaser(isRangeFinderLaserEnabled),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to {(isRangeFinderLaserEnabled ? "enable" : "disable")} Range Finder Laser");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Sets the LLP Color Mode
        /// </summary>
        public async Task SetColorMode(VelnonorLaserLineProbeMode mode)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetMode(mode),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to set LLP mode {mode}");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Sets the LLP Color Led
        /// </summary>
        public async Task SetLed(bool enabled)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableColorModeLed(enabled),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to {(enabled ? "enable" : "disable")} LED.");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Set the LLP Color Mode Exposure
        /// </summary>
        public async Task SetColorExposure(int exposure)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            // The comparison skips the device call when the value already matches, so an unchanged
            // value is never sent and never fails.
            if (LaserLineProbe.Exposure != exposure)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetColorExposure(exposure),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Color Exposure to {exposure}.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Set LLP color Mode Algorithm
        /// </summary>
        public async Task SetColorAlgorithm(ColorAlgorithm value)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            // Any value other than Surface is sent as Contour.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetColorScanAlgorithm(value == ViewModels.Probe.ColorAlgorithm.Surface ? VelnonorColorScanAlgorithm.Surface : VelnonorColorScanAlgorithm.Contour),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to set Color Algorithm to {value}.");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Set LLP color Max Auto Exposure
        /// </summary>
        public async Task SetColorMaxAutoExposure(int value)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetMaxAutoColorExposure(value),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to set Color Max Auto Exposure to {value}.");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Set LLP color Brightness
        /// </summary>
        public async Task SetColorBrightness(int value)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetColorBrightness(value),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to set Color Brightness to {value}.");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Set LLP color Max Gain
        /// </summary>
        public async Task SetColorMaxGain(int value)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetColorMaxGain(value),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to set Color Max Gain to {value}.");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Sets the laser line probe laser intensity percentage.
        /// </summary>
        /// <param name="laserIntensity">The laser intensity percentage.</param>
        public async Task SetLlpLaserIntensity(int laserIntensity)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
            {
                return LaserLineProbe.SetLaserIntensity(laserIntensity);
            }, taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to set Laser Intensity to {laserIntensity}.");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        public int GetLaserIntensity()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            return LaserLineProbe.LaserIntensity;
        }

        /// <summary>
        /// Sets the laser line probe noise threshold.
        /// </summary>
        /// <param name="noiseThreshold">The noise threshold.</param>
        public async Task SetLlpNoiseThreshold(int noiseThreshold)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            // The device is written only when the value differs. The same rule applies to the
            // other threshold and filter setters below.
            if (LaserLineProbe.LowThreshold != noiseThreshold)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetLowThreshold(noiseThreshold),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Noise Threshold to {noiseThreshold}.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Sets the laser line probe reflection filter on or off.
        /// </summary>
        /// <param name="isReflectionFilterOn">if set to <c>true</c> when reflection filter is on.</param>
        public async Task SetLlpReflectionFilterOn(bool isReflectionFilterOn)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            if (LaserLineProbe.ReflectionFilterOn != isReflectionFilterOn)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableReflectionFilter(isReflectionFilterOn),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to {(isReflectionFilterOn ? "enable" : "disable")} Reflection Filter.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Sets the laser line probe reflection filter value.
        /// </summary>
        /// <param name="reflectionFilterValue">The reflection filter value.</param>
        public async Task SetLlpReflectionFilterValue(int reflectionFilterValue)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            if (LaserLineProbe.ReflectionFilter != reflectionFilterValue)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetReflectionFilter(reflectionFilterValue),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Reflection Filter to {reflectionFilterValue}.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Sets the laser line probe movement filter on or off.
        /// </summary>
        /// <param name="isMovementFilterOn">if set to <c>true</c> when movement filter is on.</param>
        public async Task SetLlpMovementFilterOn(bool isMovementFilterOn)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            if (LaserLineProbe.MovementFilterOn != isMovementFilterOn)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableMovementFilter(isMovementFilterOn),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to {(isMovementFilterOn ? "enable" : "disable")} Movement Filter.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Sets the laser line probe movement filter value.
        /// </summary>
        /// <param name="movementFilterValue">The movement filter value.</param>
        public async Task SetLlpMovementFilterValue(double movementFilterValue)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            // This is an exact double comparison, so tiny rounding differences still cause a
            // write.
            if (LaserLineProbe.MovementFilter != movementFilterValue)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetMovementFilter(movementFilterValue),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Movement Filter to {movementFilterValue}.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Sets the laser line probe exposure.
        /// </summary>
        /// <param name="exposure">The exposure.</param>
        public async Task SetLlpExposure(int exposure)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            if (LaserLineProbe.Exposure != exposure)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetExposure(exposure),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Exposure to {exposure}.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Gets the laser line probe exposure.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetLlpExposure()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            return LaserLineProbe.Exposure;
        }

        /// <summary>
        /// Sets the laser line probe peak threshold.
        /// </summary>
        /// <param name="peakThreshold">The peak threshold.</param>
        public async Task SetLlpPeakThreshold(int peakThreshold)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            if (LaserLineProbe.HighThreshold != peakThreshold)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetHighThreshold(peakThreshold),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Peak Threshold to {peakThreshold}.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Sets the laser line probe width threshold.
        /// </summary>
        /// <param name="widthThreshold">The width threshold.</param>
        public async Task SetLlpWidthThreshold(int widthThreshold)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            if (LaserLineProbe.WidthThreshold != widthThreshold)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetWidthThreshold(widthThreshold),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Width Threshold to {widthThreshold}.");

                    throw new ApplicationException(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Set the laser line probe angular filter value
        /// </summary>
        /// <param name="threshold">The angular filter value</param>
        public async Task SetAngularFilter(int threshold)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetAngularThreshold(threshold),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to set Angular Filter to {threshold}.");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Sets the laser line probe high density on or off.
        /// </summary>
        /// <param name="highDensityEnabled">if set to <c>true</c> when high density is on.</param>
        public async Task SetLlpHighDensityOn(bool highDensityEnabled)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableHighDensityMode(highDensityEnabled),
                taskResult => { operationResult = taskResult; });

            if (!operationResult)
            {
                _logger.Error($"Failed to {(highDensityEnabled ? "enable" : "disable")} High Density.");

                throw new Exception(Resources.LlpPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Sets the laser line probe scan algorithm.
        /// </summary>
        /// <param name="scanAlgorithm">The scan algorithm.</param>
        public async Task SetLlpScanAlgorithm(LlpScanAlgorithms scanAlgorithm)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            VelnonorScanAlgorithm newScanAlgorithm = LlpHelper.ConvertFromLlpScanAlgorithmsToVelnonorLlpScanAlgorithm(scanAlgorithm);

            bool operationResult = false;

            if (LaserLineProbe.Algorithm != newScanAlgorithm)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetScanAlgorithm(newScanAlgorithm),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Scan Algorithm to {scanAlgorithm}.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Sets the laser line probe scan density.
        /// </summary>
        /// <param name="scanDensity">The scan density.</param>
        public async Task SetLlpScanDensity(LlpScanDensities scanDensity)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            VelnonorScanDensity newScanDensity = LlpHelper.ConvertFromLlpScanDensitiesToVelnonorLlpScanDensity(scanDensity);

            bool operationResult = false;

            if (LaserLineProbe.ScanDensity != newScanDensity)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetScanDensity(newScanDensity),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Scan Density to {scanDensity}.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Sets the laser line probe scan rate.
        /// </summary>
        /// <param name="scanRate">The scan rate.</param>
        public async Task SetLlpScanRate(LlpScanRates scanRate)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            VelnonorScanRate newScanRate = LlpHelper.ConvertFromLlpScanRatesToVelnonorLlpScanRate(scanRate);

            bool operationResult = false;

            if (LaserLineProbe.ScanRate != newScanRate)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.SetScanRate(newScanRate),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error($"Failed to set Scan Rate to {scanRate}.");

                    throw new Exception(Resources.LlpPropertyUpdate_Error);
                }
            }
        }

        /// <summary>
        /// Updates the preview image to the define width and height.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public void UpdatePreviewImageSize(int width, int height)
        {
            // This reads LaserLineProbe.ProbeModel, so a probe must be loaded before it is called.
            int maximumWidth = LlpHelper.PreviewImageWidthForCogCount(LaserLineProbe.ProbeModel);
            int maximumHeight = LlpHelper.PreviewImageHeightForCogCount(LaserLineProbe.ProbeModel);

            lock (_updatePreviewImageSize)
            {
                // The preview is never larger than the model's native preview size.
                _previewImageWidth = width > maximumWidth ? maximumWidth : width;
                _previewImageHeight = height > maximumHeight ? maximumHeight : height;
                // The scale uses the requested size, not the clamped size. For example, a maximum
                // of 1280 and a request of 640 give 0.5. A request of 2560 gives 2.0 while the
                // image stays 1280 wide, so points past the edge are dropped by the bounds checks.
                _imageScaleWidth = width * 1.0d / maximumWidth;
                _imageScaleHeight = height * 1.0d / maximumHeight;

                // The buffer is reallocated to match the new size, so the per-frame index
                // arithmetic stays in range. Example: 640 x 480 x 3 = 921600 bytes.
                _imageDataArray = new byte[_previewImageWidth * _previewImageHeight * _bytesPerPixel];
            }
        }

        /// <summary>
        /// Enables the laser line probe preview image.
        /// </summary>
        /// <param name="isVisibleLightEnabled">if set to <c>true</c> when visible light when visible light is on.</param>
        public bool EnablePreviewImage(bool isVisibleLightEnabled)
        {
            // Unlike the async versions, these methods return false instead of throwing when no
            // device is loaded or connected.
            if (!_deviceManager.HasDeviceLoaded || !_deviceManager.IsDeviceConnected)
                return false;

            bool result;

            if (isVisibleLightEnabled)
            {
                // Cog updates are switched off before the visible light is switched on. If that
                // fails, nothing else changes.
                result = _deviceManager.Device.EnableCogUpdates(false);
                if (!result)
                {
                    return false;
                }

                result = LaserLineProbe.EnableVisibleLight(true);
                // Handlers are swapped so that only one of the two preview sources feeds
                // OnPreviewImageUpdate. The subscription happens whatever EnableVisibleLight
                // returned.
                LaserLineProbe.ImageUpdate += OnGarroDexEventsImageUpdate;
                LaserLineProbe.CogUpdate -= OnGarroDexEventsCogUpdate;
            }
            else
            {
                result = LaserLineProbe.EnableVisibleLight(false);
                if (!result)
                {
                    return false;
                }

                // The result here is only that of EnableCogUpdates. The cog handler is attached
                // even when it fails.
                result = _deviceManager.Device.EnableCogUpdates(true);
                LaserLineProbe.CogUpdate += OnGarroDexEventsCogUpdate;
                LaserLineProbe.ImageUpdate -= OnGarroDexEventsImageUpdate;
            }

            return result;
        }

        /// <summary>
        /// Disables the laser line probe preview image.
        /// </summary>
        /// <param name="isVisibleLightEnabled">if set to <c>true</c> when visible light is enabled.</param>
        public bool DisablePreviewImage(bool isVisibleLightEnabled)
        {
            if (!_deviceManager.HasDeviceLoaded || !_deviceManager.IsDeviceConnected)
                return false;

            if (isVisibleLightEnabled)
            {
                LaserLineProbe.ImageUpdate -= OnGarroDexEventsImageUpdate;

                return LaserLineProbe.EnableVisibleLight(false);
            }
            else
            {
                LaserLineProbe.CogUpdate -= OnGarroDexEventsCogUpdate;

                return _deviceManager.Device.EnableCogUpdates(false);
            }
        }

        public async Task EnablePreviewImageAsync(bool isVisibleLightEnabled)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            if (isVisibleLightEnabled)
            {
                // The first result is overwritten by the second, so only the EnableVisibleLight
                // outcome decides whether this throws.
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableCogUpdates(false),
                    taskResult => { operationResult = taskResult; });

                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableVisibleLight(true),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error("An error occurred while enabling the preview image with Visible Light.");

                    throw new Exception(Resources.LlpPreviewImageWithVisibleLight_ErrorOnEnable);
                }

                // Handlers are attached only after the device calls succeed, so a thrown error
                // leaves the previous subscription in place.
                LaserLineProbe.ImageUpdate += OnGarroDexEventsImageUpdate;
                LaserLineProbe.CogUpdate -= OnGarroDexEventsCogUpdate;
            }
            else
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableVisibleLight(false),
                    taskResult => { operationResult = taskResult; });

                // Only the EnableCogUpdates outcome decides the error, because it overwrites the
                // visible light result.
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableCogUpdates(true),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error("An error occurred while enabling the preview image with COG count.");

                    throw new Exception(Resources.LlpPreviewImageWithCog_ErrorOnEnable);
                }

                LaserLineProbe.CogUpdate += OnGarroDexEventsCogUpdate;
                LaserLineProbe.ImageUpdate -= OnGarroDexEventsImageUpdate;
            }
        }

        public async Task DisablePreviewImageAsync(bool isVisibleLightEnabled)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ValidateLlp();

            bool operationResult = false;

            if (isVisibleLightEnabled)
            {
                // When the visible light is already off, nothing is sent and no error is possible.
                if (LaserLineProbe.IsVisibleLightEnabled)
                {
                    // The handler is detached before the light is switched off, so no frame
                    // arrives between the two steps.
                    LaserLineProbe.ImageUpdate -= OnGarroDexEventsImageUpdate;

                    await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.EnableVisibleLight(false),
                        taskResult => { operationResult = taskResult; });

                    if (!operationResult)
                    {
                        _logger.Error("An error occurred while disabling the preview image with Visible Light.");

                        throw new Exception(Resources.LlpPreviewImageWithVisibleLight_ErrorOnDisable);
                    }
                }
            }
            else
            {
                LaserLineProbe.CogUpdate -= OnGarroDexEventsCogUpdate;

                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableCogUpdates(false),
                    taskResult => { operationResult = taskResult; });

                if (!operationResult)
                {
                    _logger.Error("An error occurred while disabling the preview image with COG count.");

                    throw new Exception(Resources.LlpPreviewImageWithCog_ErrorOnDisable);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Validates if a device is loaded and also if is connected.
        /// </summary>
        private void ValidateIfDeviceIsLoadedAndConnected()
        {
            if (!_deviceManager.HasDeviceLoaded)
            {
                throw new Exception(Resources.DeviceManager_NoDeviceLoaded);
            }

            if (!_deviceManager.IsDeviceConnected)
            {
                throw new Exception(Resources.DeviceManager_DeviceIsDisconnected);
            }
        }

        /// <summary>
        /// Validates if LLP is available.
        /// </summary>
        private void ValidateLlp()
        {
            // The checks run in this order so that the most basic cause is the one reported.
            if (LaserLineProbe == null)
            {
                throw new Exception(Resources.ProbeManager_ErrorLlpNotFound);
            }

            if (!LaserLineProbe.IsConnected)
            {
                throw new Exception(Resources.ProbeManager_LlpIsNotConnected);
            }

            if (!LaserLineProbe.IsActive)
            {
                throw new Exception(Resources.ProbeManager_LlpIsNotActive);
            }
        }

        /// <summary>
        /// Handles the OnDeviceManagerRestoreConnection event if the connected device is the same device.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{T}"/> instance containing the event data.</param>
        private async void DeviceManagerConnectionToSelectedDeviceRestored(object sender, EventArgs<string> e)
        {
            // A restored device connection is taken up only when the same probe (same serial
            // number) is still attached and connected. Otherwise the manager stays without a
            // probe.
            ILaserLineProbe currentActiveLlp = null;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _deviceManager.Device.GetLaserLineProbe(); },
                taskResult => { currentActiveLlp = taskResult; });

            if (currentActiveLlp == null || !currentActiveLlp.IsConnected)
            {
                return;
            }

            if (!currentActiveLlp.SerialNumber.Equals(LlpSerialNumber))
            {
                return;
            }

            // Reassigning the probe reattaches only the status handler. The preview handlers must
            // be enabled again by the caller.
            LaserLineProbe = currentActiveLlp;

            EventHandler<EventArgs<string>> handler = ConnectionToLlpRestored;
            if (handler != null)
            {
                // Listeners are notified on the captured context, not on the thread that raised
                // the device event.
                _synchronizationContext.Post(o => handler(this, new EventArgs<string>(e.Parameter)), this);
            }
        }

        private async Task EnsureSettingNameIsValid(LlpBaseSettingModel llpSettingModel, bool isNew)
        {
            // An update that keeps the name (ignoring case) skips the duplicate check. Otherwise
            // the setting would clash with its own stored entry.
            if (!isNew && string.Equals(llpSettingModel.Name, llpSettingModel.OriginalName, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            ILaserLineProbeSettings[] settingsList = null;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => LaserLineProbe.GetSettingsList(),
                                                              taskResult => { settingsList = taskResult; }) ||
                settingsList == null)
            {
                _logger.Error("An error occurred while loading LLP settings.");

                throw new Exception(isNew ? Resources.LlpSettings_ErrorOnSaveSetting : Resources.LlpSettings_ErrorOnUpdate);
            }

            // Names are unique ignoring case. For an update, the new name must not match any
            // existing setting.
            bool nameExists = settingsList.Any(x => string.Equals(x.SettingName, llpSettingModel.Name, StringComparison.InvariantCultureIgnoreCase));
            if (nameExists)
            {
                _logger.Error("Setting name {SettingName} already exists", llpSettingModel.Name);
                throw new Exception("Setting name " + llpSettingModel.Name + " already exists.");
            }
        }

        /// <summary>
        /// Handles the OnDeviceManagerConnection event for laser line probe array if the serial number is the same as the managed device.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{T}"/> instance containing the event data.</param>
        private async void GarroDexEventsOnVelnonorScannerConnect(object sender, EventArgs<string> e)
        {
            // This compares against the managed serial number and ignores other probes. Unlike the
            // disconnect handler, it has no null check on the parameter.
            if (!e.Parameter.Equals(LlpSerialNumber)) return;

            ILaserLineProbe currentActiveLlp = null;

            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _deviceManager.Device.GetLaserLineProbe(); },
                taskResult => { currentActiveLlp = taskResult; });

            if (currentActiveLlp == null || !currentActiveLlp.IsConnected)
            {
                return;
            }

            LaserLineProbe = currentActiveLlp;

            EventHandler<EventArgs<string>> handler = ConnectionToLlpRestored;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this, new EventArgs<string>(e.Parameter)), this);
            }
        }

        /// <summary>
        /// Handles the OnDeviceManagerDisconnection event for laser line probe array if the serial number is the same as the managed device.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{T}"/> instance containing the event data.</param>
        private void GarroDexEventsManagerOnOnVelnonorScannerDisconnect(object sender, EventArgs<string> e)
        {
            // An empty or different serial number is ignored, so only the managed probe's
            // disconnect clears it.
            if (string.IsNullOrEmpty(e.Parameter) || !e.Parameter.Equals(LlpSerialNumber)) return;

            // Clearing the probe detaches all its handlers through the property setter.
            LaserLineProbe = null;

            EventHandler<EventArgs<string>> handler = ConnectionToLlpLost;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this, new EventArgs<string>(e.Parameter)), this);
            }
        }

        /// <summary>
        /// Handles the CogUpdate event by converting the data to a preview image and firing  
        /// the local event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="CogUpdateEventArgs" /> instance containing the event data.</param>
        private void OnGarroDexEventsCogUpdate(object sender, CogUpdateEventArgs args)
        {
            if (!IsLlpConnected)
                return;

            int width;
            int height;

            // Safe fill the image data array and return it.
            lock (_updatePreviewImageSize)
            {
                width = _previewImageWidth;
                height = _previewImageHeight;
                int w = width * _bytesPerPixel;
                byte peak = Convert.ToByte(255);

                // Empty the array, avoid the resize issue when width/height are different.
                Array.Clear(_imageDataArray, 0, _imageDataArray.Length);

                for (int i = 0; i < args.CogUpdate.CogCount; i++)
                {
                    // Probe coordinates are scaled into preview pixels and truncated toward zero.
                    // At a scale of 0.5, row cog 301.7 becomes row 150.
                    int row = (int)(args.CogUpdate.RowCogs[i] * _imageScaleHeight);
                    int col = (int)(args.CogUpdate.ColumnCogs[i] * _imageScaleWidth);

                    // Points that fall outside the preview are skipped instead of written. This
                    // happens when the scale is above 1 or the probe reports out-of-range values.
                    if (row >= height || row < 0 || col >= width || col < 0)
                        continue;

                    // 0 if Broken, or Laser if LowPeak/Good/HighPeak for scaling.
                    int laserIndex = args.CogUpdate.CogStatus[i] == 0 ? 0 : 2;

                    // Each pixel takes _bytesPerPixel bytes and each row takes w bytes. In Bgr24
                    // and Bgra32, byte 0 is blue and byte 2 is red. For example, at width 640 and
                    // 3 bytes per pixel, row 10 and col 5 give 10*1920 + 15 + laserIndex.
                    _imageDataArray[(row * w) + (col * _bytesPerPixel) + laserIndex] = peak;
                }
            }

            // Raise the event if there is subscription.
            EventHandler<PreviewImageEventArgs> handler = OnPreviewImageUpdate;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                    new PreviewImageEventArgs(LlpSerialNumber,
                                              _imageDataArray,
                                              width,
                                              height,
                                              _imagePixelFormat)), this);
            }
        }

        /// <summary>
        /// Handles the OnVelnonorScannerImageUpdate event by converting the data to Bytes and fire 
        /// the local event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ImageUpdateEventArgs"/> instance containing the event data.</param>
        private void OnGarroDexEventsImageUpdate(object sender, ImageUpdateEventArgs args)
        {
            if (!IsLlpConnected) return;

            // Size and scale are read without the lock. A buffer of that size is allocated for
            // each frame, so the posted array is never reused.
            int width = _previewImageWidth;
            int height = _previewImageHeight;
            int bytesPerPixel;

            // Calculate bytes per pixel
            if (_imagePixelFormat == PixelFormats.Bgr24)
            {
                bytesPerPixel = 3;
            }
            else if (_imagePixelFormat == PixelFormats.Bgra32)
            {
                bytesPerPixel = 4;
            }
            else
            {
                // An unsupported format drops the frame silently instead of throwing.
                return;
            }

            int w = width * bytesPerPixel;
            byte[] imageDataArray = new byte[width * height * bytesPerPixel];
            byte dataColor = Convert.ToByte(0);
            byte strongestPeakColor = Convert.ToByte(255);

            // Raw image points are written as grey, with the same value in blue, green and red.
            foreach (var point in args.ImageUpdate.ImageDataPoints)
            {
                int row = (int)(point.Y * _imageScaleHeight);
                int col = (int)(point.X * _imageScaleWidth);

                if (row >= height || row < 0 || col >= width || col < 0)
                    continue;

                int index = (row * w) + (col * bytesPerPixel);
                imageDataArray[index] = point.ImageData;
                imageDataArray[index + 1] = point.ImageData;
                imageDataArray[index + 2] = point.ImageData;
            }

            // Cog points are drawn after the image data, so a pure red pixel overwrites the grey
            // value at the same spot.
            foreach (var point in args.ImageUpdate.ImageCogPoints)
            {
                int row = (int)(point.Y * _imageScaleHeight);
                int col = (int)(point.X * _imageScaleWidth);

                // IndexOutOfRangeException as value was at the bounds. (S/O answer accepted)
                // http://stackoverflow.com/questions/7490053/arrayindexoutofboundsexception-in-an-if-statement?answertab=votes#tab-top
                if (row >= height || row < 0 || col >= width || col < 0)
                    continue;

                int index = (row * w) + (col * bytesPerPixel);
                imageDataArray[index] = dataColor;
                imageDataArray[index + 1] = dataColor;
                imageDataArray[index + 2] = strongestPeakColor;
            }

            EventHandler<PreviewImageEventArgs> handler = OnPreviewImageUpdate;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this, new PreviewImageEventArgs(LlpSerialNumber, imageDataArray, width, height, _imagePixelFormat)), this);
            }
        }

        /// <summary>
        /// Handles the OnGarroDexEventsSourceOnOnVelnonorScanArmUpdate event by converting the data to 
        /// Laser Line Probe update and fire the local event based on a time stamp interval.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="LaserLineProbeUpdateEventArgs"/> instance containing the event data.</param>
        private void GarroDexEventsSourceOnOnVelnonorScanArmUpdate(object sender, LaserLineProbeUpdateEventArgs args)
        {
            // Updates are throttled. Anything arriving within 70 ms of the last forwarded one is
            // dropped, which gives at most about 14 updates per second.
            DateTime now = DateTime.Now;

            if (now < _nextLlpScanArmUpdateTimeStamp) return;
            // The next slot is counted from when this update was forwarded, not from the previous
            // slot, so gaps never add up to a burst.
            _nextLlpScanArmUpdateTimeStamp = now.AddMilliseconds(UpdateRefreshDelay);

            EventHandler<EventArgs<ILaserLineProbeUpdate>> handler = LaserLineProbeUpdate;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this, new EventArgs<ILaserLineProbeUpdate>(args.VelnonorScanArmUpdate)), this);
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing, so Dispose can safely be called more than once.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            _deviceManager.ConnectionToSelectedDeviceRestored -= DeviceManagerConnectionToSelectedDeviceRestored;
            _deviceManager.LaserLineProbeConnected -= GarroDexEventsOnVelnonorScannerConnect;
            _deviceManager.LaserLineProbeDisconnected -= GarroDexEventsManagerOnOnVelnonorScannerDisconnect;

            // Setting the probe to null detaches its event handlers, so the device can no longer
            // call into a disposed manager.
            LaserLineProbe = null;
            LlpSerialNumber = null;
        }

        #endregion Dispose

        #endregion
    }
}
