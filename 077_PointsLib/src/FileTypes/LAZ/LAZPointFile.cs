using System;
using System.Runtime.CompilerServices;


using PointsLib;
using UtilitiesLib.Extensions;


namespace PointsLib.FileTypes.LAZ
{
    /// <summary>
    /// Wrapper for a LAZ style point file.
    /// </summary>
  [PointFileType(".laz")]
  public class LAZPointFile : PointsLib.FileTypes.LAS.LASPointFile
  {
        /// <summary>
        /// Adds no behaviour of its own. All reading is inherited from LASPointFile, and only the
        /// registered extension differs.
        /// </summary>
        public LAZPointFile(String fileName)
          : base(fileName)
     {
     }
  }
}
