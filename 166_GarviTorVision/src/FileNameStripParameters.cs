namespace GarviTor.Vision
{
    /// <summary> Used for serializing and deserializing FileNameStripping Parameters to/from XML file. </summary>
    public class FileNameStripParameters : Utilities.FileHandling.IParametersWithLastUsedFileBase
    {
        /// <summary> Gets or sets a value indicating whether to include forward facing lens images. </summary>
        /// <value> Include forward images. </value>
        public bool IncludeForward { get; set; } = true;

        /// <summary> Gets or sets the rotation to apply to the forward images. </summary>
        /// <value> The forward rotation. </value>
        public RawVisionFileUtilities.Rotations ForwardRotation { get; set; } = RawVisionFileUtilities.Rotations.TwoSeventy;

        /// <summary> Gets or sets a value indicating whether to include rearward images. </summary>
        /// <value> Include rearward images. </value>
        public bool IncludeRearward { get; set; }

        /// <summary> Gets or sets the rotation to apply to the rearward images. </summary>
        /// <value> The rearward rotation. </value>
        public RawVisionFileUtilities.Rotations RearwardRotation { get; set; } = RawVisionFileUtilities.Rotations.TwoSeventy;

        /// <summary> Gets the path to the last used options file. </summary>
        /// <value> The path to the last used options file. </value>
        public string LastUsedOptionsFilePath => System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "GarviTor", "Vision Utilities", "Last Used File Name Stripping Parameters.xml");
        
        /// <summary>
        /// Store the current options as the most recent options for use as defaults on opening the dialog
        /// </summary>
        public void StoreOptions() => Utilities.FileHandling.ParametersWithLastUsedFile<FileNameStripParameters>.WriteOptionsFile(this);
    }
}
