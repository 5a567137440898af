using System;
namespace PointsLib.FileTypes
{
    /// <summary>
    /// Attribute that registers a <see cref="PointFile"/> implementation against a file extension.
    /// </summary>
    internal class PointFileTypeAttribute : Attribute
    {
        public string Extension { get; set; }

        /// <summary>
        /// The extension must be lowercase to match the lowercased lookup in GetPointFile.
        /// </summary>
        public PointFileTypeAttribute(string extension)
        {
            this.Extension = extension;
        }
    }
}
