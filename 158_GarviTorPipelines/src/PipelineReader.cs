namespace GarviTor.Pipelines
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// A possible pipeline reader implementation for the objects in this assembly.
    /// </summary>
    public static class PipelineReader
    {
        #region Private

        /// <summary>
        /// Smallest number of elements a stored pipeline definition must hold to be read.
        /// </summary>
        private const int s_MinimumElementCount = 3;
        /// <summary>
        /// Key naming the stored type identifier in each pipeline object.
        /// </summary>
        private const string s_TypeId = "type";
        /// <summary>
        /// Key of the array that holds the input file, the processes and the output file, in that order.
        /// </summary>
        private const string s_PipelineId = "pipeline";

        #endregion

        #region Public

        /// <summary>
        /// Reads a pipeline file of the form {"pipeline": ["input file", {"type": "process id", "parameter": value, ...}, ..., "output file"]}.
        /// Each process becomes its type identifier with its other members as parameter strings, in file order.
        /// </summary>
        /// <returns>True if the file holds an input file, at least one process and an output file; else false with the reason.</returns>
        public static bool ReadPipelineFile(string jsonFilePath, ref string inputFile, ref List<KeyValuePair<string, Dictionary<string, string>>> processes,
            ref string outputFile, ref string errorMessage)
        {
            JArray elements;
            try
            {
                elements = JObject.Parse(File.ReadAllText(jsonFilePath))[s_PipelineId] as JArray;
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is UnauthorizedAccessException)
            {
                errorMessage = $"Cannot read the pipeline file ({e.Message}).";
                return false;
            }
            if (elements == null || elements.Count < s_MinimumElementCount)
            {
                errorMessage = $"The pipeline file must hold a \"{s_PipelineId}\" array of an input file, at least one process and an output file.";
                return false;
            }
            if (elements[0].Type != JTokenType.String || elements[elements.Count - 1].Type != JTokenType.String)
            {
                errorMessage = "The pipeline must start with its input file and end with its output file.";
                return false;
            }

            var readProcesses = new List<KeyValuePair<string, Dictionary<string, string>>>();
            for (int i = 1; i < elements.Count - 1; i++)
            {
                if (!(elements[i] is JObject process) || process[s_TypeId]?.Type != JTokenType.String)
                {
                    errorMessage = $"Pipeline element {i} is not a process with a \"{s_TypeId}\".";
                    return false;
                }
                var parameters = new Dictionary<string, string>();
                foreach (JProperty parameter in process.Properties())
                {
                    if (parameter.Name != s_TypeId)
                        parameters[parameter.Name] = parameter.Value.Type == JTokenType.String
                            ? (string)parameter.Value
                            : parameter.Value.ToString(Formatting.None);
                }
                readProcesses.Add(new KeyValuePair<string, Dictionary<string, string>>((string)process[s_TypeId], parameters));
            }

            inputFile = (string)elements[0];
            outputFile = (string)elements[elements.Count - 1];
            processes = readProcesses;
            return true;
        }

        #endregion
    }
}
