/*
 * Adds XmlWriter helpers. WriteFullElementString always writes a separate closing tag, even for an
 * empty value. WriteElementLanguageDescription writes a Description element whose language
 * attribute holds the numeric code as text.
 */
using System.Xml;

namespace GarroDex.Server.ProbeManagement
{
  internal static class XmlWriterExtensions
  {
    public static void WriteFullElementString(this XmlWriter writer, string localName, string value)
    {
      writer.WriteStartElement(localName);
      writer.WriteString(value);
      writer.WriteFullEndElement();
    }

    public static void WriteElementLanguageDescription(this XmlWriter writer, int languageCode, string description)
    {
      writer.WriteStartElement("Description");
      writer.WriteAttributeString("language", languageCode.ToString());
      writer.WriteString(description);
      writer.WriteEndElement();
    }
  }
}
