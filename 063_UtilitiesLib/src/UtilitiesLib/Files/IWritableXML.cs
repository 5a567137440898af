/*
 * Contract for objects that can render themselves as an XElement.
 */
using System.Xml.Linq;

namespace UtilitiesLib.Files
{
    public interface IWritableXML
    {
        XElement ToXML();
    }
}
