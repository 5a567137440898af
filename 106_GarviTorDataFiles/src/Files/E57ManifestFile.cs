/*
 * Reads and writes a JSON manifest listing the scans in an E57 export, each with a UUID, a name
 * and a scan type. Reading fails on a JSON error, on null contents, or on an empty list. Writing
 * refuses null contents and otherwise serializes the list through JsonFileIO.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GarviTor.General.JsonUtilities;
using Newtonsoft.Json;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.Utilities.Collections;
using Newtonsoft.Json.Converters;

namespace GarviTor.DataFiles.Files
{
    /// <inheritdoc />
    /// <summary>
    /// E57 manifest file.
    /// </summary>
    public class E57ManifestFile : DataFile
    {
        public List<E57ManifestScanInfo> FileContents { get; set; }
        public override string FileID => "E57 manifest";

        public E57ManifestFile(string filePath) : base(filePath)
        {
        }

        /// <inheritdoc />
        protected override bool ReadDataFile(out string errorMessage)
        {
            // JsonFileIO reports problems through errorMessage, so that is checked before the
            // contents are inspected.
            FileContents = JsonFileIO<List<E57ManifestScanInfo>>.ReadFromFile(FilePath, FileID, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            if (FileContents == null)
            {
                errorMessage = $"Could not extract data from the {FileID} file.";
                return false;
            }

            // A manifest with no scans is treated as a read failure, not as valid empty data.
            if (FileContents.Count == 0)
            {
                errorMessage = $"There are no entries in the {FileID} file.";
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        protected override bool WriteDataFile(out string errorMessage)
        {
            if(FileContents == null)
            {
                errorMessage = $"Error while writing {FileID} file {FilePath}: No file contents to write.";
                return false;
            }
            
            return JsonFileIO<List<E57ManifestScanInfo>>.WriteToFile(FilePath, FileContents, FileID, out errorMessage);
        }        
    }

    /// <summary>
    /// One manifest entry. ScanType defaults to Unknown, so an entry lacking "scanType" in JSON, or
    /// built with the parameterless constructor, fails IsValid.
    /// </summary>
    public class E57ManifestScanInfo
    {
        public E57ManifestScanInfo() { }

        /// <summary>
        /// Chains to the ScanType constructor first, then sets the identifiers.
        /// </summary>
        public E57ManifestScanInfo(string uuid, string name, ScanType scanType) : this (scanType)
        {
            this.Uuid = uuid;
            this.Name = name;
        }

        public E57ManifestScanInfo(ScanType scanType)
        { 
            ScanType = scanType;
        }

        /// <summary>
        /// An entry is valid only with a non-empty UUID, a non-empty name and a known scan type.
        /// </summary>
        public bool IsValid()
        {
            return this.Uuid.Length > 0 && this.Name.Length > 0
                && this.ScanType != ScanType.Unknown;
        }

        [JsonProperty(PropertyName = "uuid")]
        public string Uuid { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// StringEnumConverter writes the enum member name rather than its number, and reads it
        /// back the same way.
        /// </summary>
        [JsonProperty(PropertyName = "scanType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ScanType ScanType { get; set; } = ScanType.Unknown;
    }
}
