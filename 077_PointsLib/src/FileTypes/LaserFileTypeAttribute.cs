using System;
using System.Resources;
namespace PointsLib.FileTypes
{
    /// <summary>
    /// Attribute that registers a <see cref="LaserFile"/> implementation against a file
    /// extension and a localised file type name.
    /// </summary>
    public class LaserFileTypeAttribute : Attribute
    {
        private string _local_resource_name;
        private Type _local_resource_type;

        /// <summary>
        /// The file extension handled by the attributed type.
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// The localised name of the file type.
        /// </summary>
        public string FileTypeName
        {
            // A new ResourceManager is created on every read, so the name follows the current UI
            // culture when it is read, not when the attribute is built.
            get { return new ResourceManager(this._local_resource_type).GetString(this._local_resource_name); }
        }

        /// <summary>
        /// The resource type and name are stored rather than resolved, so an invalid name only
        /// fails when FileTypeName is read.
        /// </summary>
        public LaserFileTypeAttribute(string extension, Type localisationType, string resourceIdentifier)
        {
            this.Extension = extension;
            this._local_resource_name = resourceIdentifier;
            this._local_resource_type = localisationType;
        }
    }
}
