/*
 * Handles geospatial file tasks: converting a shapefile to GeoJSON by running ogr2ogr as a
 * separate process, reading point coordinates from a GeoJSON file, and building open-file dialog
 * filters from the providers registered with DotSpatial's default data manager. Both filter
 * builders end with the same pass that strips the .shx and .dbf patterns. The file methods report
 * failure through a false or null result and an out message instead of throwing.
 */
using DotSpatial.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
namespace UtilitiesWindows.Files
{
    public static class GeoSpatial
    {
        /// <summary>
        /// Milliseconds to wait for ogr2ogr to finish, that is 12 seconds.
        /// </summary>
        const int s_ProcessTimeout = 12000;
        const string s_OGR2OGRExeName = "ogr2ogr.exe";
        const string s_ExtensionVectorProvider = "Ogr Vector Provider";
        const string s_ShapeFileDataProvider = "DotSpatial.Shapefile";
        /// <summary>
        /// Convert ShapeFile to GeoJSON with the help of ogr2ogr.exe
        /// </summary>
        public static bool ConvertShapeFileToGeoJSON(string exePath, string shapeFilePath, string outputPath, out string errorMessage)
        {
            errorMessage = string.Empty;
            // The checks run in this order and stop at the first failure, each with its own
            // message, so nothing is started when the output already exists.
            if (File.Exists(outputPath))
            {
                errorMessage = "Output file already exists";
                return false;
            }
            if (!File.Exists(shapeFilePath))
            {
                errorMessage = "Input file doesn't exist";
                return false;
            }
            if (!exePath.Contains(s_OGR2OGRExeName))
            {
                errorMessage = "Executable must be called ogr2ogr.exe";
                return false;
            }
            var startInfo = new ProcessStartInfo(exePath);
            // ArgumentList passes each argument separately, so paths with spaces need no manual
            // quoting; the command becomes -f GeoJSON, then the output path, then the input path.
            startInfo.ArgumentList.Add("-f");
            startInfo.ArgumentList.Add("GeoJSON");
            startInfo.ArgumentList.Add(outputPath);
            startInfo.ArgumentList.Add(shapeFilePath);
            var process = Process.Start(startInfo);
            // False when the process is still running after the timeout or exits with a nonzero
            // code; in both cases errorMessage stays empty.
            return process.WaitForExit(s_ProcessTimeout) && process.ExitCode == 0;
        }
        public static List<Tuple<double, double>> GetPointsFromGeoJSON(string geoJSONPath, out string errorMessage)
        {
            errorMessage = "";
            List<Tuple<double, double>> points = new();
            if (!File.Exists(geoJSONPath))
            {
                errorMessage = "File does not exist";
                // A missing file yields null, while a file with no features yields an empty list,
                // so callers can tell the two apart.
                return null;
            }
            string jsonContents = File.ReadAllText(geoJSONPath);
            JObject features = (JObject)JsonConvert.DeserializeObject(jsonContents);
            var featuresArray = features["features"];
            if (featuresArray.Count() == 0)
            {
                return points;
            }
            // Takes the first two entries of each feature's geometry coordinates, which fits Point
            // geometries whose coordinates are one [x, y] pair; for example [4.9, 52.3] becomes
            // the tuple (4.9, 52.3).
            var internalArray = featuresArray.Select(x => x["geometry"])
                .Select(x => x["coordinates"])
                .Select(x => new Tuple<double, double>(double.Parse(x[0].ToString()), double.Parse(x[1].ToString()))).ToList();
            return internalArray;
        }
        /// <summary>
        /// Given that we might use plugins with in DotSpatial we need to specifically exclude the shx and dbf file types.
        /// </summary>
        /// <returns>The valid extensions</returns>
        public static string GetValidVectorExtensions()
        {
            string filter;
            List<IDataProvider> list = new List<IDataProvider>();
            // Only the OGR vector provider is looked up; when it is not registered, FirstOrDefault
            // adds null, so the list holds a single null entry.
            list.Add(DataManager.DefaultDataManager.DataProviders.FirstOrDefault(x => x.Name == s_ExtensionVectorProvider));
            if (list.Count > 0)
            {
                // A found provider supplies its own dialog filter; otherwise the manager's
                // combined vector filter is the fallback.
                if (list.Any(x => x != null))
                {
                    filter = string.Join("|", list.Select(x => x.DialogReadFilter));
                }
                else
                {
                    filter = DataManager.DefaultDataManager.VectorReadFilter;
                }
            }
            else
            {
                filter = DataManager.DefaultDataManager.VectorReadFilter;
            }
            filter = RemoveShxDbfExtensions(filter);
            return filter;
        }
        /// <summary>
        /// Given that we might use plugins with in DotSpatial we need to specifically exclude the shx and dbf file types.
        /// </summary>
        /// <returns>The valid extensions</returns>
        public static string GetValidRasterExtensions()
        {
            string filter;
            List<IDataProvider> list = new List<IDataProvider>();
            list.Add(DataManager.DefaultDataManager.DataProviders.FirstOrDefault(x => x.Name == s_ExtensionVectorProvider));
            list.Add(DataManager.DefaultDataManager.DataProviders.FirstOrDefault(x => x.Name == s_ShapeFileDataProvider));
            if (list.Count > 0)
            {
                if (list.Any(x => x != null))
                {
                    // Every registered provider except the OGR vector and shapefile providers is
                    // kept; a null entry for a missing provider matches nothing in Except.
                    var validList = DataManager.DefaultDataManager.DataProviders.Except(list).ToList();
                    filter = string.Join("|", validList.Select(x => x.DialogReadFilter));
                    string allRow = GetAllExtensionsRow(validList);
                    filter = allRow + "|" + filter;
                }
                else
                {
                    filter = DataManager.DefaultDataManager.RasterReadFilter;
                }
            }
            else
            {
                filter = DataManager.DefaultDataManager.RasterReadFilter;

            }
            filter = RemoveShxDbfExtensions(filter);
            return filter;
        }
        private static string GetAllExtensionsRow(List<IDataProvider> dataProviders)
        {
            var listOfExtensions = new List<string>();
            foreach(IDataProvider dp in dataProviders)
            {
                // A dialog filter alternates descriptions and pattern lists separated by '|', so
                // only odd indices hold patterns. For example 'Bitmap|*.bmp|Tiff|*.tif;*.tiff'
                // gives *.bmp, *.tif and *.tiff, and the row becomes 'All Supported
                // Formats|*.bmp;*.tif;*.tiff'. A pattern already seen from another provider is not
                // added twice.
                var array = dp.DialogReadFilter.Split('|');
                for (var i = 1; i < array.Length; i += 2)
                {
                    var innerArray = array[i].Split(';');
                    foreach (var str in innerArray)
                    {
                        if (!listOfExtensions.Contains(str))
                        {
                            listOfExtensions.Add(str);
                        }
                    }
                }
            }
            StringBuilder stringBuilder = new("All Supported Formats|" + string.Join(";", listOfExtensions.ToArray()));
            return stringBuilder.ToString();
        }
        private static string RemoveShxDbfExtensions(string filter)
        {
            // The ';'-prefixed form is removed first so the separator goes with the pattern; for
            // example 'Shapefile|*.shp;*.shx;*.dbf' becomes 'Shapefile|*.shp'.
            filter = filter.Replace(";*.shx", string.Empty).Replace("*.shx", string.Empty);
            filter = filter.Replace(";*.dbf", string.Empty).Replace("*.dbf", string.Empty);
            return filter;
        }
    }
}
