/*
 * Reads a YAML file whose single document holds a sceneParameters mapping of "scene…" entries,
 * each with exactly a floorHeight and a ceilingHeight, into a dictionary of floor definitions
 * keyed "floor …", then picks the entry whose centre point lies nearest a given height.
 * CreateFromFolder adds the default file name and hands off to CreateFromFile, which turns any
 * parse or layout problem into false plus a message. The YamlExtensions helpers walk the node tree
 * and throw on a missing, repeated or wrongly typed node, relying on that catch to report it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using YamlDotNet.RepresentationModel;

namespace GarviTor.Revo.DataProcessing
{
  public class FloorPlanHandler
  {
    public class FloorDefinition
    {
      public double Floor { get; private set; }
      public double Ceiling { get; private set; }
      public double CentrePoint { get; private set; }
      public FloorDefinition(double floor, double ceiling)
      {
        Floor = floor;
        Ceiling = ceiling;
        // The midpoint is worked out once here and used for nearest-floor matching, e.g. floor 0
        // and ceiling 3 give 1.5; nothing checks that the floor lies below the ceiling.
        CentrePoint = 0.5 * (floor + ceiling);
      }
    }
    public IDictionary<string,FloorDefinition> Floors { get; private set; }
    private const string s_SceneParametersTag = "sceneParameters";
    private const string s_SceneTagBase = "scene";
    private const string s_CeilingHeightTag = "ceilingHeight";
    private const string s_FloorHeightTag = "floorHeight";
    private const string s_OutputFloorIDBase = "floor ";
    public static string DefaultFloorPlanFileName { get { return "results_floorplan_info.yaml"; } }
    public static bool CreateFromFolder(string folderPath, out FloorPlanHandler floorPlanHandler, out string errorMessage)
    {
      floorPlanHandler = null;
      errorMessage = "";

      if (!Directory.Exists(folderPath)) { errorMessage = "Folder for floor plan file does not exist or cannot be accessed."; return false; }

      // A missing file inside an existing folder is reported by CreateFromFile.
      return CreateFromFile(Path.Combine(folderPath, DefaultFloorPlanFileName), out floorPlanHandler, out errorMessage);
    }

    public static bool CreateFromFile(string filePath, out FloorPlanHandler floorPlanHandler, out string errorMessage)
    {
      floorPlanHandler = null;
      errorMessage = "";

      try
      {
        if (string.IsNullOrEmpty(filePath)) { errorMessage = "No floor information file provided."; return false; }
        if (!File.Exists(filePath)) { errorMessage = "Specified floor information file does not exist."; return false; }

        //https://github.com/aaubry/YamlDotNet/wiki/Serialization
        using var input = new StreamReader(filePath);
        var yaml = new YamlStream();
        yaml.Load(input);
        var yamlDocuments = yaml.Documents;

        // Layout checks throw a bare Exception so the catch below turns them into the same error
        // message as parse failures.
        if (yamlDocuments.Count() != 1) { throw new Exception(); }

        //https://github.com/aaubry/YamlDotNet/wiki/Samples.RepresentationModel
        var sceneParameters = yamlDocuments.SingleMappingDocument().UniqueNamedChild(s_SceneParametersTag); //mapping node
        var sceneParams = ((YamlMappingNode)sceneParameters.Value).Children;

        if (sceneParams.Count < 1) { throw new Exception(); }
        IDictionary<string, FloorDefinition> floors = new Dictionary<string, FloorDefinition>();
        foreach (var ckvp in sceneParams)
        {
          var k = (YamlScalarNode)ckvp.Key; //yaml nodename, eg "scene1"
          var v = (YamlMappingNode)ckvp.Value; //yaml node value

          var name = k.Value;
          // The text after "scene" becomes the floor ID, e.g. "scene1" gives "floor 1".
          if (!name.StartsWith(s_SceneTagBase)) { throw new Exception(); }

          // Together with the unique lookups below, this makes any extra or misnamed key fail.
          if (v.Children.Count != 2) { throw new Exception(); } //check 2 values (floor and ceiling)

          //get floor height
          var floor = v.UniqueNamedChildValue(s_FloorHeightTag, s => double.Parse(s, CultureInfo.InvariantCulture));
          var ceiling = v.UniqueNamedChildValue(s_CeilingHeightTag, s => double.Parse(s, CultureInfo.InvariantCulture));
          floors.Add(s_OutputFloorIDBase + name.Substring(s_SceneTagBase.Length), new FloorDefinition(floor, ceiling));
        }
        // The handler is only assigned once every scene has parsed, so on failure the out value
        // stays null.
        floorPlanHandler = new FloorPlanHandler { Floors = floors };
      }
      catch (Exception e)
      {
        errorMessage = string.Format("Error reading floor plan information from file ({0}).", e.Message); return false;
      }// something is wrong with the file format
      return true;
    }

    public bool FindNameOfClosestFloor(double featureHeight, out string closestFloorName, out string errorMessage)
    {
      closestFloorName = "";
      errorMessage = "";

      if (Floors == null || Floors.Count() < 1) { errorMessage = "No floor definitions found."; return false; }

      //first sort floors by height, need this for set comparison
      var orderedFloors = Floors.OrderByDescending(f => f.Value.Floor);

      //find closest floor to specified height
      closestFloorName = orderedFloors.Aggregate((floor1, floor2) => Math.Abs(floor1.Value.CentrePoint - featureHeight) < Math.Abs(floor2.Value.CentrePoint - featureHeight) ? floor1 : floor2).Key;
      return true;
    }
  }

  public static class YamlExtensions
  {
    public static YamlMappingNode SingleMappingDocument(this IList<YamlDocument> yamlDocuments)
    {
      // Only the first document is read, and a root that is not a mapping throws
      // InvalidCastException.
      return (YamlMappingNode)yamlDocuments[0].RootNode;
    }

    public static KeyValuePair<YamlNode, YamlNode> UniqueNamedChild(this YamlMappingNode parentNode, string childName)
    {
      return UniqueNamedChild(parentNode.Children, childName);
    }

    public static KeyValuePair<YamlNode, YamlNode> UniqueNamedChild(this IDictionary<YamlNode,YamlNode> children, string childName)
    {
      //will throw exception if multiple or none of the specified nodes exist
      return children.Single(n => ((YamlScalarNode)n.Key).Value == childName);
    }

    public static T UniqueNamedChildValue<T>(this YamlMappingNode parentNode, string childName, Func<string,T> convert)
    {
      return UniqueNamedChild(parentNode, childName).NodeValue(convert);
    }

    public static T NodeValue<T>(this KeyValuePair<YamlNode,YamlNode> childNode, Func<string, T> convert)
    {
      // The child's value must be a scalar node; convert receives its raw text.
      return convert(((YamlScalarNode)childNode.Value).Value);
    }
  }
}
