/*
 * Turns probe coordinates from a scan arm into a position on a trapezoid-shaped range view and
 * grades how well placed that position is. SetViewPortProperties stores the sensor frame and the
 * valid-zone bounds, then builds both outline polygons through ConvertToRange, which narrows each
 * row toward the top. UpdateRectangleCoordinates maps each incoming point with the same transform
 * and tests it against the valid-zone polygon. Only when the point is inside does it recompute
 * DataCaptureQualityIndex. SetViewPortProperties must run first, because the transform reads the
 * width, height, _offset and _incrementFactor that it sets.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using GarroDex.Presentation.Server.Interfaces;
using GarroDex.Presentation.Server.Properties;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
    public class RangeViewPortViewModel : DialogViewModel, IRangeViewPortDialog, INotifyPropertyChanged
    {
        private double _x;
        private double _y;
        private RangeStatus _deviceRangeStatus;
        private ExposureStatus _exposureStatus;
        private double _dataCaptureQualityIndex;
        private bool _isDataCaptureOptimal;

        private long _rangeViewPortWidth;
        private long _rangeViewPortHeight;
        private long _validLeftBound;
        private long _validRightBound;
        private long _validTopBound;
        private long _validBottomBound;

        private long _validZoneWidth;
        private long _validZoneHeight;

        private ScanArmTextureMode? _textureMode;
        private ScanArmAlgorithm _algorithm;
        private int _pointCount;
        private ScanArmRate? _scanRate;
        private ScanArmDensity? _scanDensity;
        private bool _showScanArmStatus;
        private bool _isLlpSettingsExpanded;

        private Point[] _rangeViewPort;
        private Point[] _validZone;

        /// <summary>
        /// _offset is the inset on each side at row 0, a quarter of the width. _incrementFactor is
        /// how much that inset shrinks per row, so the inset reaches zero at the bottom row. Both
        /// are set in SetViewPortProperties and read by every ConvertToRange call.
        /// </summary>
        private double _incrementFactor;
        private double _offset;
        private ScanArmTextureAlgorithm? _textureAlgorithm;
        private string _framesPerSecond;

        /// <summary>
        /// The index falls linearly from 0.9 at the valid-zone centre by up to 0.7, so a point on
        /// the zone's edge scores 0.2.
        /// </summary>
        public const double DataCaptureQualityIndexMaxValue = 0.9;
        public const double DataCaptureQualityIndexRange = 0.7;

        /// <summary>
        /// The expanded state of the settings panel is restored from the saved user settings.
        /// </summary>
        public RangeViewPortViewModel()
        {
            _isLlpSettingsExpanded = Settings.Default.IsLlpSettingsExpanded;
        }

        [ExcludeFromCodeCoverage] 
        public bool IsLlpSettingsExpanded
        {
            get { return _isLlpSettingsExpanded; }
            set
            {
                // The user setting is written and saved only when Set reports a change, so binding
                // the same value again does not save settings again.
                if (!Set(ref _isLlpSettingsExpanded, value)) return;
                Settings.Default.IsLlpSettingsExpanded = _isLlpSettingsExpanded;
                Settings.Default.Save();
            }
        }

        public string DeviceSerialNumber { get; private set; }

        public double X
        {
            get { return _x; }
            private set { Set(ref _x, value); }
        }

        public double Y
        {
            get { return _y; }
            private set { Set(ref _y, value); }
        }

        public RangeStatus DeviceRangeStatus
        {
            get { return _deviceRangeStatus; }
            private set { Set(ref _deviceRangeStatus, value); }
        }

        public ExposureStatus ExposureStatus
        {
            get { return _exposureStatus; }
            private set { Set(ref _exposureStatus, value); }
        }

        public bool IsDataCaptureOptimal
        {
            get { return _isDataCaptureOptimal; }
            private set { Set(ref _isDataCaptureOptimal, value); }
        }

        public double DataCaptureQualityIndex
        {
            get { return _dataCaptureQualityIndex; }
            private set { Set(ref _dataCaptureQualityIndex, value); }
        }

        public Point[] RangeViewPort
        {
            get { return _rangeViewPort; }
            private set { Set(ref _rangeViewPort, value); }
        }

        public long RangeViewPortWidth
        {
            get { return _rangeViewPortWidth; }
            private set { Set(ref _rangeViewPortWidth, value); }
        }

        public long RangeViewPortHeight
        {
            get { return _rangeViewPortHeight; }
            private set { Set(ref _rangeViewPortHeight, value); }
        }

        public long ValidLeftBound
        {
            get { return _validLeftBound; }
            private set { Set(ref _validLeftBound, value); }
        }

        public long ValidRightBound
        {
            get { return _validRightBound; }
            private set { Set(ref _validRightBound, value); }
        }

        public long ValidTopBound
        {
            get { return _validTopBound; }
            private set { Set(ref _validTopBound, value); }
        }

        public long ValidBottomBound
        {
            get { return _validBottomBound; }
            private set { Set(ref _validBottomBound, value); }
        }

        public long ValidZoneWidth
        {
            get { return _validZoneWidth; }
            private set { Set(ref _validZoneWidth, value); }
        }

        public long ValidZoneHeight
        {
            get { return _validZoneHeight; }
            private set { Set(ref _validZoneHeight, value); }
        }

        public Point[] ValidZone
        {
            get { return _validZone; }
            private set { Set(ref _validZone, value); }
        }

        public ScanArmTextureMode? TextureMode
        {
            get { return _textureMode; }
            private set { Set(ref _textureMode, value); }
        }

        public ScanArmTextureAlgorithm? TextureAlgorithm
        {
            get { return _textureAlgorithm; }
            private set { Set(ref _textureAlgorithm, value); }
        }

        public ScanArmAlgorithm Algorithm
        {
            get { return _algorithm; }
            private set { Set(ref _algorithm, value); }
        }

        public int PointCount
        {
            get { return _pointCount; }
            private set { Set(ref _pointCount, value); }
        }

        public ScanArmRate? ScanRate
        {
            get { return _scanRate; }
            private set { Set(ref _scanRate, value); }
        }

        public ScanArmDensity? ScanDensity
        {
            get { return _scanDensity; }
            private set { Set(ref _scanDensity, value); }
        }

        public string FramesPerSecond
        {
            get { return _framesPerSecond; }
            private set { Set(ref _framesPerSecond, value); }
        }

        public bool ShowScanArmStatus
        {
            get { return _showScanArmStatus; }
            private set { Set(ref _showScanArmStatus, value); }
        }

        public virtual void InitializeModel(string armSerialNumber)
        {
            DeviceSerialNumber = armSerialNumber;
            // The title is the localized window caption followed by the serial number.
            Title = $"{Resources.RangeViewPortWindowTitle}: {DeviceSerialNumber}";
        }

        public void SetViewPortProperties(long rangeViewPortWidth, long rangeViewPortHeight,
            long validLeftBound, long validTopBound, long validRightBound, long validBottomBound)
        {
            // When all six values match the stored ones, nothing is rebuilt and no change
            // notifications fire. A first call with all zeros therefore matches the default fields
            // and leaves both polygons null, which makes every later point test false.
            if (RangeViewPortWidth == rangeViewPortWidth &&
                RangeViewPortHeight == rangeViewPortHeight &&
                ValidLeftBound == validLeftBound &&
                ValidTopBound == validTopBound &&
                ValidRightBound == validRightBound &&
                ValidBottomBound == validBottomBound)
            {
                return;
            }

            RangeViewPortWidth = rangeViewPortWidth;
            RangeViewPortHeight = rangeViewPortHeight;
            ValidLeftBound = validLeftBound;
            ValidRightBound = validRightBound;
            ValidTopBound = validTopBound;
            ValidBottomBound = validBottomBound;

            ValidZoneWidth = ValidRightBound - ValidLeftBound;
            ValidZoneHeight = ValidBottomBound - ValidTopBound;
            
            // With width 400 and height 200, _offset is 100 and _incrementFactor is 0.5. The
            // outline below then becomes (100,0), (300,0), (400,200), (0,200): a trapezoid whose
            // top row is half as wide as its bottom. A zero width or height gives non-finite
            // coordinates.
            _offset = rangeViewPortWidth/4.0;
            _incrementFactor = _offset / rangeViewPortHeight;
            RangeViewPort = new Point[]
            {
                new Point(ConvertToRange(0, 0), 0),
                new Point(ConvertToRange(RangeViewPortWidth, 0), 0),
                new Point(ConvertToRange(RangeViewPortWidth, RangeViewPortHeight), RangeViewPortHeight),
                new Point(ConvertToRange(0, RangeViewPortHeight), RangeViewPortHeight)
            };

            // The valid zone's corners go through the same transform at their own rows, so its
            // sides slant the same way as the outline's.
            var pt1 = ConvertToRange(validLeftBound, validTopBound);
            var pt2 = ConvertToRange(validRightBound, validTopBound);
            var pt3 = ConvertToRange(validRightBound, validBottomBound);
            var pt4 = ConvertToRange(validLeftBound, validBottomBound);

            ValidZone = new Point[]
            {
                new Point(pt1, validTopBound),
                new Point(pt2, validTopBound),
                new Point(pt3, validBottomBound),
                new Point(pt4, validBottomBound)
            };
        }

        /// <summary>
        /// X and Y must be stored before the polygon test reads them. CheckIfDataCaptureIsValid
        /// must also set IsDataCaptureOptimal before CalculateDataCaptureQualityIndex checks it.
        /// Only x is transformed; y is kept as the row.
        /// </summary>
        public void UpdateRectangleCoordinates(long x, long y)
        {
            var xPos = ConvertToRange(x, y);
            X = xPos;
            Y = y;
            CheckIfDataCaptureIsValid();
            CalculateDataCaptureQualityIndex();
        }

        /// <summary>
        /// Linearly maps x from [0, width] onto the row's span [xRange, width - xRange], where
        /// xRange shrinks from _offset at y = 0 to 0 at y = height. With width 400, height 200 and
        /// y 100, xRange is 50: x 0 goes to 50, x 200 stays at 200 and x 400 goes to 350. The
        /// column centre never moves.
        /// </summary>
        private double ConvertToRange(double x, double y)
        {
            var xRange = _offset - _incrementFactor * y;
            var xRangeEnd = RangeViewPortWidth - xRange;

            const double from1 = 0.0;
            var to1 = RangeViewPortWidth - from1;
            
            var from2 = xRange;
            var to2 = xRangeEnd - xRange;
            
            var s = (x - from1) * (to2) / (to1) + from2;
            return s;
        }

        public void UpdateRangeStatus(RangeStatus newStaus)
        {
            DeviceRangeStatus = newStaus;
        }

        public void UpdateExposureStatus(ExposureStatus status)
        {
            ExposureStatus = status;
        }

        public void UpdateScanArmStatus(ScanArmStatus status)
        {
            // ShowScanArmStatus is turned on by the first status, and nothing here clears it.
            ShowScanArmStatus = true;
            TextureMode = status.TextureMode;
            TextureAlgorithm = status.TextureAlgorithm;
            Algorithm = status.Algorithm;
            PointCount = status.PointCount;
            ScanRate = status.ScanRate;
            ScanDensity = status.ScanDensity;
            // The value is formatted with two decimals and culture group separators, and stays
            // null when the status carries none.
            FramesPerSecond = status.FramesPerSecond?.ToString("N2");
        }

        private void CalculateDataCaptureQualityIndex()
        {
            // Outside the valid zone the method returns without touching the index, so
            // DataCaptureQualityIndex keeps the last value computed while inside.
            if (!IsDataCaptureOptimal)
            {
                return;
            }

            // The centre is found in device coordinates, halving the long width with integer
            // division, then mapped at the current row so that it lines up with X.
            var validZoneCenterX = ConvertToRange((ValidLeftBound + (ValidZoneWidth/2)), Y);
            var validZoneCenterY = ValidTopBound + (ValidZoneHeight / 2);

            // Each offset is scaled so that 0 is the centre and 1 is the zone edge. Horizontally
            // it is measured against the zone's mapped width at row Y, vertically against its
            // height. Example: with top 50, bottom 150 and Y 125, the vertical value is 25*2/100 =
            // 0.5. If the horizontal value is 0.2, the larger 0.5 is used and the index is 0.9 -
            // 0.35 = 0.55.
            var widthPosition = Math.Abs(validZoneCenterX - X) * 2.0 /
                (ConvertToRange(ValidRightBound, Y) - ConvertToRange(ValidLeftBound, Y));
            var heightPosition = Math.Abs(validZoneCenterY - Y) * 2.0 / ValidZoneHeight * 1;
            var distanceToCenter = Math.Max(widthPosition, heightPosition);
            var totalQualityIndexDeduction = distanceToCenter * DataCaptureQualityIndexRange;
            DataCaptureQualityIndex = DataCaptureQualityIndexMaxValue - totalQualityIndexDeduction; 
        }
        
        private void CheckIfDataCaptureIsValid()
        {
            // A null ValidZone counts as outside.
            IsDataCaptureOptimal = IsPointInPolygon(X, Y, ValidZone);
        }
        
        /// <summary>
        /// Uses even-odd ray casting: a ray from (x, y) toward increasing x flips the result for
        /// each edge it crosses, so an odd count means inside. j trails i and starts at the last
        /// vertex, so the closing edge from the last vertex to the first is tested too.
        /// </summary>
        private bool IsPointInPolygon(double x, double y, Point[] vertices)
        {
            if (vertices == null)
            {
                return false;
            }
            
            var c = false;
            int i, j;
            var nvert = vertices.Length;

            for (i = 0, j = nvert-1; i < nvert; j = i++)
            {
                // ^ binds tighter than &&, so an edge counts only when its endpoints lie on
                // opposite sides of y. That excludes horizontal edges, and && skips the division
                // for them, so its denominator is never zero.
                c ^= (vertices[i].Y > y) ^ (vertices[j].Y > y) && (x < (vertices[j].X-vertices[i].X) * (y-vertices[i].Y) / (vertices[j].Y-vertices[i].Y) + vertices[i].X);
            }
            return c;
        }
    }
}
