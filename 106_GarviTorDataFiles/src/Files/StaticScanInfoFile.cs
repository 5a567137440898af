/*
 * Reads and writes a JSON list of static scan entries. A read fails on any JsonFileIO error, on a
 * null result and on an empty list, so a successful read always leaves at least one entry. Each
 * StaticScanInfo keeps its file paths, timestamp and pose string in the JSON, while ScanIndex and
 * ScanPose stay out of it.
 */
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.JsonUtilities;
using GarviTor.Spatial.DataStructures;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarviTor.DataFiles.Files
{
	public class StaticScanInfoFile : DataFile
	{
		public List<StaticScanInfo> FileContents { get; set; }

		public override string FileID => "Static Scan Info";

		public StaticScanInfoFile(string filePath) : base(filePath) { }

		protected override bool ReadDataFile(out string errorMessage)
		{
			// Read scan info list from file
			FileContents = JsonFileIO<List<StaticScanInfo>>.ReadFromFile(FilePath, FileID, out errorMessage);
			if (!string.IsNullOrEmpty(errorMessage))
			{
				return false;
			}

			// Make sure the contents even exist
			if (FileContents == null)
			{
				errorMessage = $"Could not extract data from the {FileID} file.";
				return false;
			}

			// An empty scan list is not valid
			if (FileContents.Count == 0)
			{
				errorMessage = $"There are no scans in the {FileID} file.";
				return false;
			}

			return true;
		}

		protected override bool WriteDataFile(out string errorMessage)
		{
			// Writing needs contents set by a read or by the caller.
			if (FileContents == null)
			{
				errorMessage = $"Error while writing {FileID} file {FilePath}: No file contents to write.";
				return false;
			}

			return JsonFileIO<List<StaticScanInfo>>.WriteToFile(FilePath, FileContents, FileID, out errorMessage);
		}
	}

	public class StaticScanInfo
	{ 
		[JsonProperty(PropertyName = "staticScan")]
		public string StaticScanFilePath { get; set; }

		[JsonProperty(PropertyName = "timestamp")]
		public double Timestamp { get; set; }

		[JsonProperty(PropertyName = "pose")]
		public string ImagePoseString { get; set; }

		[JsonProperty(PropertyName = "image")]
		public string ImageFilePath { get; set; }

		/// <summary>
		/// This property and ScanPose are not in the JSON: a read leaves them at their defaults
		/// until a caller fills them, and a write drops them.
		/// </summary>
		[JsonIgnore]
		public int ScanIndex { get; set; }

		[JsonIgnore]
		public PoseData ScanPose { get; set; }
	}
}
