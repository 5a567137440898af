using MathNet.Numerics;
using PointsLib.Localisation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace PointsLib.FileTypes
{
    /// <summary>
    /// Abstract class that encapsulates the mandatory functionality for reading point cloud
    /// from a file. The purpose of this class is to allow for a uniform method of reading data
    /// from files regardless of format. It subclasses should expose a method of reading the file
    /// in the conventions specific to the file format. Subclasses should also be attributed with
    /// the <see cref="LaserFileTypeAttribute"/> so that they are correctly exposed. There should
    /// be a one-to-one mapping between each file type and <see cref="LaserFile"/>
    /// implementation.
    /// </summary>
    public abstract class LaserFile : IDisposable
    {
        /// <summary>
        /// Mapping of file extensions to their respective <see cref="LaserFile"/> implementation
        /// constructor.
        /// </summary>
        private static Dictionary<string, ConstructorInfo> _type_mapping;

        /// <summary>
        /// Mapping of file extensions to laser file attributes.
        /// </summary>
        private static Dictionary<string, LaserFileTypeAttribute> _type_lfa_attrib_mapping;

        /// <summary>
        /// The full path of the file.
        /// </summary>
        private string _path;

        /// <summary>
        /// The Read-only <see cref="System.IO.FileInfo"/> object of the file
        /// </summary>
        private FileInfo _file_info;

        /// <summary>
        /// Static property for accessing the file extension to type mapping.
        /// </summary>
        private static Dictionary<string, ConstructorInfo> TypeMapping
        {
            get { return _type_mapping; }
            set { _type_mapping = value; }
        }

        /// <summary>
        /// Static property for accessing the file extension to LaserFileTypeAttribute mapping.
        /// </summary>
        private static Dictionary<string, LaserFileTypeAttribute> typeAttribMapping
        {
            get { return _type_lfa_attrib_mapping; }
            set { _type_lfa_attrib_mapping = value; }
        }

        /// <summary>
        /// Static property of available file types defined as laser file attributes
        /// </summary>
        public static IEnumerable<LaserFileTypeAttribute> LaserFileAttributes
        {
            get
            {
                // The attribute map is built on first access; this check-then-build is not locked,
                // so concurrent first calls may each build it.
                if (typeAttribMapping == null)
                    generateAttribTypeDictionary();
                return typeAttribMapping.Values;
            }
        }

        /// <summary>
        /// The full path of the file.
        /// </summary>
        public string FilePath { get { return String.Copy(this._path); } }

        /// <summary>
        /// The File Info for the current point cloud
        /// </summary>
        protected FileInfo FileInfo { get { return this._file_info; } }

        /// <summary>
        /// Class Constructor
        /// </summary>
        protected LaserFile(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            // The path is kept exactly as given; FileInfo does not require the file to exist, so
            // existence is checked only in GetLaserFile.
            this._path = path;
            this._file_info = new FileInfo(path);
        }

        /// <summary>
        /// Method to open the file for reading.
        /// </summary>
        public abstract void OpenForReading();

        /// <summary>
        /// This Method checks if the current reader position is at the End-Of-File (EOF).
        /// </summary>
        /// <returns></returns>
        public abstract bool EOF();

        /// <summary>
        /// This method closes the filestream etc. Should be implemented as public void Close();
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// This method will read the next group of points and return a collection of
        /// <see cref="PointCloudRecord"/>.
        /// </summary>
        /// <returns>Collection of point cloud records.</returns>
        public abstract IReadOnlyList<PointCloudRecord> ReadNextGroup();

        /// <summary>
        /// Public method to for cleaning up the instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overridable Dispose method.
        /// </summary>
        protected abstract void Dispose(bool dispose_managed);

        /// <summary>
        /// This is a factory method that creates an instance of a <see cref="LaserFile"/>
        /// implementation from the given set of parameters (file path). If the file doesn't
        /// exist or the file type wasn't registered then an exception will be thrown.
        /// </summary>
        public static LaserFile GetLaserFile(string path)
        {
            // Existence is checked before the extension lookup, so a missing file always reports
            // not-found even if its extension is unregistered.
            if (path == null)
                throw new ArgumentNullException("path");

            // Check if the file exists
            if (!File.Exists(path))
                throw new FileNotFoundException(locals.FILE_NOT_FOUND);

            // Get the extension of the file.
            string ext = Path.GetExtension(path).ToLowerInvariant();

            // Generate the file mapping if required.
            if (TypeMapping == null) generateTypeDictionary();

            // Attempt to find the file type.
            if (!TypeMapping.ContainsKey(ext))
                throw new FileFormatException(ext + locals.POINT_CLOUD_FILE_FORMAT_EXCEPTION);

            // Create an instance of the class and return it.
            return (LaserFile)(_type_mapping[ext].Invoke(new object[] { path }));
        }

        /// <summary>
        /// This method creates the mapping from file extension to class type. This method relies
        /// on reflection, so the project that inherits the parent project must be loaded (i.e if
        /// PointsLib is a dependent of another project then the project containing the file type
        /// must be loaded, otherwise file types will not be registered.
        /// </summary>
        private static void generateTypeDictionary()
        {
            // Only types in this assembly that subclass LaserFile, carry LaserFileTypeAttribute
            // and have a public (string) constructor are registered; ToDictionary throws if two
            // types claim the same extension.
            TypeMapping = (from tp in Assembly.GetExecutingAssembly().GetTypes()
                           // Find file type that extends this class.
                           where tp.IsSubclassOf(typeof(LaserFile))
                              && tp.IsDefined(typeof(LaserFileTypeAttribute), true)

                           // determine its constructor type i.e (string) and save the result
                           // alongside the type - we then filter out any entries which do not
                           // have a constructor of this type.
                           select new { Type = tp, ConstructorInfo = tp.GetConstructor(new Type[] { typeof(string) }) } into kvp
                           where kvp.ConstructorInfo != null

                           // create the mapping: <extension> -> <constructor>
                           select new
                           {
                               // FirstOrDefault is safe here because the where clause above
                               // already guarantees the attribute is defined on the type.
                               Extension = ((LaserFileTypeAttribute)kvp
                                   .Type
                                   .GetCustomAttributes(typeof(LaserFileTypeAttribute), true)
                                   .FirstOrDefault())
                                   .Extension,

                               ConstructorInfo = kvp.ConstructorInfo
                           }).ToDictionary(kvp => kvp.Extension, kvp => kvp.ConstructorInfo);
        }

        /// <summary>
        /// This method creates a mapping from file extension to laser file attribute.
        /// </summary>
        private static void generateAttribTypeDictionary()
        {
            // Uses the same selection rules as generateTypeDictionary, so both maps cover the same
            // types and extensions.
            typeAttribMapping = (from tp in Assembly.GetExecutingAssembly().GetTypes()
                                 // Find file type that extends this class.
                                 where tp.IsSubclassOf(typeof(LaserFile))
                                    && tp.IsDefined(typeof(LaserFileTypeAttribute), true)

                                 // determine its constructor type i.e (string) and save the result
                                 // alongside the type - we then filter out any entries which do not
                                 // have a constructor of this type.
                                 select new { Type = tp, ConstructorInfo = tp.GetConstructor(new Type[] { typeof(string) }) } into kvp
                                 where kvp.ConstructorInfo != null

                                 // create the mapping: <extension> -> <attribute>
                                 select new
                                 {
                                     Attribute = ((LaserFileTypeAttribute)kvp.Type.GetCustomAttributes(typeof(LaserFileTypeAttribute), true).FirstOrDefault()),
                                 }).ToDictionary(kvp => kvp.Attribute.Extension, kvp => kvp.Attribute);
        }
    }
}
