/*
 * An input file to transform plus an optional output path, both read from alignment JSON.
 */
using Newtonsoft.Json;

namespace GarviTor.DataFiles.Files
{
  public class FilePair
  {
    [JsonProperty(PropertyName = "inputFilePath", Required = Required.Always)]
    public string InputFilePath { get; set; }

    [JsonProperty(PropertyName = "outputFilePath")]
    public string OutputFilePath { get; set; }
  }
}
