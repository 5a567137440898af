/*
 * Holds the settings a classifier reads: which classification codes to leave out of processing,
 * the code given to rejected points, and whether rejected points are removed or reclassified.
 * Settings arrive as key/value string pairs, one per call to SetParameterFromFileStrings, so a
 * caller applies a file by calling it once for each entry. An entry that fails to parse leaves the
 * earlier value in place and returns false with a message. The ignored list can also be read
 * straight from a dictionary of pairs without an instance.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using GarviTor.General.Extensions;

namespace GarviTor.Classifiers
{
    public enum RejectPointHandling
    {
        [Description("Remove")]
        Remove,
        [Description("Classify")]
        Classify,
        /// <summary>
        /// Grid thinning by averaging: the averaged points take the slots of the cloud's active
        /// points instead of being appended.
        /// </summary>
        ReClassifyWithinCloud
    }

    public class ClassifierParameters
    {
        public Byte[] ClassificationsIgnored { get; set; }

        /// <summary>
        /// Used when rejected points are reclassified; stays 7 unless a removedClassification entry
        /// parses to a value from 0 to 255.
        /// </summary>
        public Byte ReclassificationValue { get; set; } = 7;

        public RejectPointHandling RejectPointMethod { get; set; }
        
        /// <summary>
        /// Shared by the instance parser and the static dictionary lookup so both read the same
        /// key; keys are compared exactly, case included.
        /// </summary>
        const string s_IgnoredClassifications = "ignoredClassifications";
        
        public Boolean SetParameterFromFileStrings(KeyValuePair<String, String> fileStringPair, out String errorMessage)
		{
            errorMessage = "";

			if (String.IsNullOrEmpty(fileStringPair.Key) || String.IsNullOrEmpty(fileStringPair.Value))
			{
				errorMessage = "Processing file entry cannot be empty.";
				return false;
			}

			//look for matches to application arguments
			if (fileStringPair.Key == s_IgnoredClassifications)
			{
                if (!GetIgnoredClassifications(fileStringPair.Value, out var ignoredClassifications, out errorMessage))
                    return false;

                //if it all worked ok, assign the parameter
                ClassificationsIgnored = ignoredClassifications;
			}
            
			else if (fileStringPair.Key == "classifyOrRemove")
			{
                // Initialised because it is passed by ref; the property is assigned only after the
                // conversion succeeds.
                var rejectPointMethod = RejectPointHandling.Classify;
                if (!fileStringPair.Value.EnumValueFromDescription(ref rejectPointMethod))
				{
					errorMessage = "Invalid Classify or Remove value.";
					return false;
				}
                RejectPointMethod = rejectPointMethod;
			}

			else if (fileStringPair.Key == "removedClassification")
			{
                if(!Byte.TryParse(fileStringPair.Value, out var reclassificationValue))
				{
					errorMessage = "Invalid reclassification value.";
					return false;
				}

                ReclassificationValue = reclassificationValue;
			}

			//if it didn't match anything then return a fail to main()
			else
			{
				errorMessage = "Unrecognised identifier in processing file.";
				return false;
			}

			return true;
		}

        private static Boolean GetIgnoredClassifications(String classificationsList, out Byte[] classifications, out String errorMessage)
        {
            errorMessage = "";
            classifications = null;

            //split the data into a string array for individual classifications
            var classificationsToIgnore = classificationsList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            //first parse and convert the data to a byte
            if (classificationsToIgnore == null || classificationsToIgnore.Length < 1)
            {
                // Empty pieces were dropped by the split, so "2,,5" gives two pieces while ","
                // gives none and fails here.
                errorMessage = "Classification to ignore value is invalid.";
                return false;
            }

            classifications = new Byte[classificationsToIgnore.Length];

            for (var i = 0; i < classificationsToIgnore.Length; i++)
            {
                // Each piece must parse as a byte, 0 to 255 with surrounding spaces allowed, so
                // "2, 5" works but "2;5" or "300" fails the whole list and leaves classifications
                // null.
                if (!Byte.TryParse(classificationsToIgnore[i], out var classification))
                {
                    errorMessage = "Classification to ignore value is invalid.";
                    classifications = null;
                    return false;
                }

                classifications[i] = classification;
            }

            // Duplicates are dropped, so "2,5,2" yields two codes.
            classifications = classifications.Distinct().ToArray();

            return true;
        }

        /// <summary>
        /// Returns null when the key is absent or its value does not parse; the error text is
        /// discarded.
        /// </summary>
        public static Byte[] GetIgnoredClassifications(Dictionary<String, String> parameterPairs)
        {
            Byte[] classifications = null;
            if (parameterPairs.ContainsKey(s_IgnoredClassifications))
            {
                GetIgnoredClassifications(parameterPairs[s_IgnoredClassifications], out classifications, out String _);
            }

            return classifications;
        }
    }
}
