/*
 * Lists the point-cloud file formats and groups them into localised file-dialog filter categories.
 * LAS and LAZ share one category, and CSV and TXT share another.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataModel.Enumerations
{
    public enum PointFileTypes
    {
        ThreeDP,
        CSV,
        LAS,
        LAZ,
        TXT
    }

    public static class PointFileTypesMethods
    {
        private static readonly Dictionary<PointFileTypes, string> m_FilterCategoriesLookup = new Dictionary<PointFileTypes, string>()
        {
            { PointFileTypes.ThreeDP, Localisation.UIStrings.CUSTOM_FILE },
            { PointFileTypes.LAS, Localisation.UIStrings.LAS_FILE },
            { PointFileTypes.LAZ, Localisation.UIStrings.LAS_FILE },
            { PointFileTypes.CSV, Localisation.UIStrings.ASCII_FILE },
            { PointFileTypes.TXT, Localisation.UIStrings.ASCII_FILE }
        };

        /// <summary>
        /// Keeps only the lookup entries whose type is in the given set and groups their lowercased
        /// enum names by category text, so ThreeDP becomes "threedp". For example, {LAS, LAZ, CSV}
        /// yields (LAS_FILE, ["las","laz"]) and (ASCII_FILE, ["csv"]).
        /// </summary>
        public static IEnumerable<(string Category, string[] PointFileExtensions)> FilterCategoryGrouping(IEnumerable<PointFileTypes> types)
            => from x in m_FilterCategoriesLookup.Where(x => types.Contains(x.Key))
               group x.Key.ToString().ToLower() by x.Value into y
               select (y.Key, y.ToArray());
    }
}
