/*
 * Loads XML documents from disk and saves IWritableXML objects through their XDocument form.
 */
using System.IO;
using System.Xml.Linq;
using UtilitiesLib.Localisation;

namespace UtilitiesLib.Files
{
    public static class XMLIOUtils
    {
        /// <summary>
        /// A missing file returns false with an error. Parse errors from XDocument.Load are not
        /// caught, and success sets error to null rather than empty.
        /// </summary>
        public static bool Read(string filePath, out XDocument xml, out string error)
        {

            if (File.Exists(filePath))
            {
                xml = XDocument.Load(filePath);
            }
            else
            {
                xml = null;
                error = ErrorStrings.FILE_DOES_NOT_EXIST;
                return false;
            }

            error = null;
            return true;
        }

        public static void Save(string filePath, IWritableXML xml)
        {
            xml.ToXML().Save(filePath);
        }
    }
}
