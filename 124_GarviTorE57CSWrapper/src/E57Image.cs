/*
 * Holds what is needed to add one image to an E57 file: its source path, whether it links to the
 * last scan, a name, a description, a pose and an optional acquisition time.
 */
using System.IO;
using GarviTor.General.Extensions;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.E57.CSWrapper
{
    public class E57Image
    {
        public string FilePath { get; private set; }

        public bool LinkToLastScan { get; private set; }

        public double AcquisitionTime { get; private set; }

        public bool WriteAcquisitionTime { get; private set; }

        public string ImageName { get; set; }

        public string ImageDescription { get; set; }

        public PoseData Pose { get; set; }

        public E57Image(string filePath, bool linkToLastScan)
        {
            FilePath = filePath;

            LinkToLastScan = linkToLastScan;

            ImageName = Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// Setting the time also raises WriteAcquisitionTime, so even a time of zero is marked for
        /// writing.
        /// </summary>
        public void SetAcquisitionTime(double time)
        {
            AcquisitionTime = time;

            WriteAcquisitionTime = true;
        }
    }
}
