/*
 * Loads and stores the laser line probe profiles for one id as an XML file named from that id in a
 * fixed directory. Store writes an LLPSettingsFile root whose SettingsList holds one Settings
 * element per profile, each filled by the profile's own IXmlSerializable.WriteXml. Load reads the
 * same layout back, handing each Settings element to ReadXml. File access goes through three
 * replaceable delegates that default to the File methods.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace GarroDex.Server.ProbeManagement
{
  internal class XmlLegacyLaserLineProfilesStore : IStorage<LaserLineProbeProfiles>
  {
    private readonly string _directoryName;

    public XmlLegacyLaserLineProfilesStore(string directoryName)
    {
      _directoryName = directoryName;
    }

    public Func<string, bool> Exists { get; set; } = File.Exists;
    public Func<string, string> ReadAllText { get; set; } = File.ReadAllText;
    public Action<string, string> WriteAllText { get; set; } = File.WriteAllText;

    public LaserLineProbeProfiles Load(string id, Action<LaserLineProbeProfiles> callback = null)
    {
      var result = new LaserLineProbeProfiles(id);

      var filePath = GetFilePath(id);
      var xml = Exists(filePath) ? ReadAllText(filePath) : string.Empty;

      // A missing file, or one holding only whitespace, returns null, and the callback is not
      // invoked.
      if (string.IsNullOrWhiteSpace(xml))
        return null;

      var doc = new XmlDocument();
      doc.LoadXml(xml);

      var nodeList = doc.CreateNavigator().Select("LLPSettingsFile/SettingsList/Settings");

      var counter = 0;

      foreach (var node in nodeList)
      {
        // Each Settings node is parsed again from its own OuterXml, so ReadXml gets a reader that
        // contains just that element.
        using (var reader = new XmlTextReader(new StringReader(((XPathNavigator) node).OuterXml)))
        {
          if (!reader.ReadToNextSibling("Settings"))
            continue;

          // Ids follow position and restart at zero on each load: the first profile read gets 0
          // and the next gets 1. Nodes skipped above do not use up an id.
          var profile = new LaserLineProbeProfile("TEMP") {Id = counter++};
          ((IXmlSerializable) profile).ReadXml(reader);
          result.AddProfile(profile);
        }
      }

      callback?.Invoke(result);
      return result;
    }

    public void Store(string id, LaserLineProbeProfiles profiles)
    {
      var sb = new StringBuilder();

      using (var writer = new XmlTextWriter(new StringWriter(sb)))
      {
        writer.WriteStartElement("LLPSettingsFile");
        writer.WriteStartElement("SettingsList");

        foreach (var profile in profiles.Profiles)
        {
          writer.WriteStartElement("Settings");
          ((IXmlSerializable) profile).WriteXml(writer);
          writer.WriteEndElement();
        }

        writer.WriteEndElement();
        // write an extra end element to close the root element
        writer.WriteEndElement();
      }

      WriteAllText(GetFilePath(id), sb.ToString());
    }

    public string GetFilePath(string id)
    {
      // The id is joined to a fixed suffix with no separator, so id "A1" gives "A1Settings6.xml"
      // inside the directory.
      return Path.Combine(_directoryName, id + "Settings6.xml");
    }
  }
}
