/*
 * Abstract base for point file formats, with a static factory that picks the subclass registered
 * for a file's lowercased extension. The extension map is built lazily by reflection over this
 * assembly, and the chosen type is created with the file's full path. Each instance holds the
 * path, its FileInfo, an optional rounding formatter exposed through PointFormatter, and progress
 * state. ReportProgress builds 100 milestones on its first call and raises the callback as each
 * one is passed. ClearProgress resets that state so a later read starts again from the first
 * milestone.
 */
using PointsLib.Localisation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UtilitiesLib;
using UtilitiesLib.Extensions;
namespace PointsLib.FileTypes
{
    /// <summary>
    /// Abstract class for reading and writing point files. Subclasses are registered against
    /// a file extension with the <see cref="PointFileTypeAttribute"/>.
    /// </summary>
    public abstract class PointFile : IDisposable
    {
        /// <summary>
        /// Null until the first ReportProgress call that has a callback; m_CurrentMilestone is the
        /// index of the next milestone to pass.
        /// </summary>
        private IEnumerable<double> m_ProgressReportMilestones;
        private int m_CurrentMilestone;
        private string m_Path;
        private FileInfo m_FileInfo;
        private int? m_DecimalPlaces;

        /// <summary>
        /// The map is built on the first TypeMapping access and then reused; Lazy's default mode
        /// lets only one thread run the builder.
        /// </summary>
        private static Lazy<Dictionary<string, Type>> _type_mapping = new Lazy<Dictionary<string, Type>>(generateTypeDictionary);

        /// <summary>
        /// Identity formatter, used whenever no rounding is set.
        /// </summary>
        private readonly Func<double, double> s_DefaultPointFormatter = x => x;

        public abstract void OpenForReading();

        public abstract bool EOF();

        public abstract void Close();

        public abstract void WriteFile<T>(I3DPointSet<T> points, string filePath) where T : I3DCoordinate;

        public abstract IReadOnlyList<I3DCoordinate> Read(int maxPointCount = 0);

        public abstract IReadOnlyList<I3DIntensityPoint> ReadWithIntensity(int maxPointCount = 0);

        public abstract IReadOnlyList<I3DIntenseTaggedPoint> ReadIntenseTaggedPoints(int maxPointCount = 0);

        public abstract IReadOnlyList<ISICKScannerPoint3D> ReadSickScannerPoints(int maxPointCount = 0);

        public abstract IReadOnlyList<I3DCoordinate> Read(Action<double> progressCallback, int maxPointCount = 0);

        public abstract IReadOnlyList<I3DIntensityPoint> ReadWithIntensity(Action<double> progressCallback, int maxPointCount = 0);

        public abstract IReadOnlyList<I3D16BitIntensityPoint> ReadWithIntensity16(Action<double> progressCallback, int maxPointCount = 0);

        public abstract IReadOnlyList<I3DIntenseTaggedPoint> ReadIntenseTaggedPoints(Action<double> progressCallback, int maxPointCount = 0);

        public abstract IReadOnlyList<ISICKScannerPoint3D> ReadSickScannerPoints(Action<double> progressCallback, int maxPointCount = 0);

        public abstract I3DCoordinate ReadFirstPoint();

        public abstract bool CanReadFile();

        protected abstract void Dispose(bool dispose_managed);

        private static Dictionary<string, Type> TypeMapping
        {
            get { return _type_mapping.Value; }
        }

        /// <summary>
        /// The full path of the file.
        /// </summary>
        public string FilePath { get { return String.Copy(this.m_Path); } }

        /// <summary>
        /// The number of decimal places the point values are rounded to, or null for no rounding.
        /// </summary>
        public int? DecimalPlaces
        {
            get { return this.m_DecimalPlaces; }
            // Each set replaces PointFormatter: DecimalPlaces = 2 makes it round every value to 2
            // places via DoubleExtensions.Round, and null restores the identity formatter.
            set
            {
                this.m_DecimalPlaces = value;
                if (this.m_DecimalPlaces.HasValue)
                    this.PointFormatter = x => DoubleExtensions.Round(x, this.m_DecimalPlaces.Value);
                else
                    this.PointFormatter = this.s_DefaultPointFormatter;
            }
        }

        protected Func<double, double> PointFormatter { get; private set; }

        protected FileInfo FileInfo { get { return this.m_FileInfo; } }

        protected PointFile(string path)
        {
            this.m_Path = ArgumentHelper.IsNotNull(path, "path");
            this.m_FileInfo = new FileInfo(path);
            // Starts as identity so subclasses can call PointFormatter even if DecimalPlaces is
            // never set.
            this.PointFormatter = this.s_DefaultPointFormatter;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Creates an instance of the <see cref="PointFile"/> implementation registered for the
        /// extension of the given file.
        /// </summary>
        public static PointFile GetPointFile(FileInfo path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            if (!path.Exists)
                throw new FileNotFoundException(path.FullName);

            // FileInfo.Extension keeps the leading dot, so registered extensions must include it
            // and be lowercase to match.
            string ext = path.Extension.ToLowerInvariant();

            Type fileType;
            if (!TypeMapping.TryGetValue(ext, out fileType))
                throw new FileFormatException(ext + locals.PointFileFromatException);

            // Activator looks for a public constructor that takes one string; a registered type
            // without one fails here with MissingMethodException.
            return (PointFile)Activator.CreateInstance(fileType, new object[] { path.FullName });
        }

        protected ulong CalculateSkipFactor(ulong recordCount, ulong maxPointCount)
        {
            // Read every n-th record to stay near the cap: 1,000,000 records with a cap of 300,000
            // gives 3. A cap of 0 or a cap above the record count (division gives 0) is clamped to
            // 1, so every record is read.
            return Math.Max(maxPointCount == 0 ? 1UL : recordCount / maxPointCount, 1UL);
        }

        protected uint CalculateSkipFactor(uint recordCount, uint maxPointCount)
        {
            return Math.Max(maxPointCount == 0 ? 1U : recordCount / maxPointCount, 1U);
        }

        protected void ReportProgress(Action<double> progressCallback, int numberOfPoints, int currentPointNumber)
        {
            ReportProgress(progressCallback, (ulong)numberOfPoints, (ulong)currentPointNumber);
        }

        protected void ReportProgress(Action<double> progressCallback, ulong numberOfPoints, ulong currentPointNumber)
        {
            if (progressCallback == null)
                return;

            // Milestones come from the numberOfPoints of the first call; later totals are ignored
            // until ClearProgress.
            if (this.m_ProgressReportMilestones == null)
                CalculateProgressMilestones(numberOfPoints);

            // Only the next milestone is checked, so one call raises at most one callback, passing
            // the count of milestones reached (1 to 100, i.e. percent).
            if (currentPointNumber >= this.m_ProgressReportMilestones.ElementAt(this.m_CurrentMilestone))
                progressCallback(++this.m_CurrentMilestone);
        }

        /// <summary>
        /// Call between reads, or the next read reuses the old milestones and counter.
        /// </summary>
        protected void ClearProgress()
        {
            this.m_ProgressReportMilestones = null;
            this.m_CurrentMilestone = 0;
        }

        private void CalculateProgressMilestones(ulong numberOfPoints)
        {
            double milestoneCount = 100;
            // Floating division gives 100 evenly spaced thresholds: 1000 points give 10, 20, ...
            // 1000, and 50 points give 0.5, 1.0, ... 50.
            double milestoneGap = numberOfPoints / milestoneCount;
            this.m_ProgressReportMilestones = Enumerable.Range(1, (int)milestoneCount).Select(x => milestoneGap * x);
        }

        private static Dictionary<string, Type> generateTypeDictionary()
        {
            // Only types in this assembly that derive from PointFile and carry
            // PointFileTypeAttribute are registered.
            IEnumerable<Type> fileTypes = Assembly.GetExecutingAssembly().GetTypes()
                .Where(tp => tp.IsSubclassOf(typeof(PointFile)) && tp.IsDefined(typeof(PointFileTypeAttribute), true));

            Dictionary<string, Type> mapping = new Dictionary<string, Type>();
            foreach (Type fileType in fileTypes)
            {
                PointFileTypeAttribute attribute = (PointFileTypeAttribute)fileType.GetCustomAttributes(typeof(PointFileTypeAttribute), true).First();
                // Add throws on a duplicate extension, so two classes registered for one extension
                // make the first TypeMapping access fail.
                mapping.Add(attribute.Extension, fileType);
            }
            return mapping;
        }
    }
}
