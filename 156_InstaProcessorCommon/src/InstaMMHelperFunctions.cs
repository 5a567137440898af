using GarviTor.DotGarviTorUtilities;
using GarviTor.Maths.DataTypes;
using System.Collections.Generic;

namespace InstaProcessor.Common
{
    /// <summary>
    /// Many functions used by processors.
    /// </summary>
    public static class InstaMMHelperFunctions
    {
        /// <summary>
        /// String to use when adding an exterior orientation to a .garvitor file.
        /// </summary>
        public const string EOIdString = "State Vector";

        /// <summary>
        /// Add exterior orientations to a .garvitor file
        /// </summary>
        /// <param name="garviTorFile">Path to the file to be added to</param>
        /// <param name="exteriorOrientations">holder of the exterior orientations to be added</param>
        /// <param name="dictionaryName">Add all the exterior orientations in the holder to the dictionary with this name</param>
        public static void AddEOsToGarviTor(string garviTorFile, EostHolder exteriorOrientations, string dictionaryName)
        {
            // Each row of EOs from index 1 becomes one space-separated line; timestamps,
            // orientation matrices and source IDs are read at row - 1, so they must hold at least
            // EOs.Count - 1 entries.
            List<string> idsTimestampsAndPoses = [];
            // Starting at 1 skips EOs[0], so a holder with zero or one EO writes an empty
            // dictionary.
            for (int row = 1; row < exteriorOrientations.EOs.Count; row++)
            {
                // G17 keeps enough digits for each double to round-trip exactly, e.g. 0.1 is
                // written as 0.10000000000000001.
                List<string> toAdd = new List<string> { EOIdString, exteriorOrientations.EOTimestamps[row - 1].ToString("G17") };
                foreach (double entry in exteriorOrientations.EOs[row].RotationMatrix)
                {
                    toAdd.Add(entry.ToString("G17"));
                }
                for (int i = 0; i < 3; i++)
                {
                    toAdd.Add(exteriorOrientations.EOs[row].ProjectionCentre[i].ToString("G17"));
                }
                // Position covariances are indexed by row, not row - 1, unlike the other optional
                // lists, so they must hold at least EOs.Count entries.
                if (exteriorOrientations.PostionCovariances != null)
                {
                    foreach (double entry in exteriorOrientations.PostionCovariances[row])
                    {
                        toAdd.Add(entry.ToString("G17"));
                    }
                }
                // When present, a second rotation matrix and projection centre follow the
                // covariances, so a reader must know which optional lists were set to split a
                // line.
                if (exteriorOrientations.OrientationMatrices != null)
                {
                    foreach (double entry in exteriorOrientations.OrientationMatrices[row - 1].RotationMatrix)
                    {
                        toAdd.Add(entry.ToString("G17"));
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        toAdd.Add(exteriorOrientations.OrientationMatrices[row - 1].ProjectionCentre[i].ToString("G17"));
                    }
                }
                if (exteriorOrientations.SourceIDs != null)
                {
                    // The source ID is always the last field on the line when present.
                    toAdd.Add(string.Format("STATEID {0}", exteriorOrientations.SourceIDs[row - 1]));
                }
                idsTimestampsAndPoses.Add(string.Join(" ", toAdd));
            }
            // save to the dictionary
            DotGarviTorDictionaryUtilities.CreateDictionaryAndWriteToFile(garviTorFile, new[] { new GarviTorDictionary(dictionaryName, idsTimestampsAndPoses.ToArray()) });
        }
    }
}
