/*
 * Holds per-image pose records as strings and writes them as one XML camera trajectory document. A
 * ZebPanoXML is built with the record list and the camera name and type; WriteXML then renders a
 * Camera root with the position count, the camera info and one ImageFrame per record in list
 * order, and saves it to the given path or to a name built in the output folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GarviTor.Revo.ZebPanoAligner
{
    public class ImageXMLData
    {
        public string Name { get; set; }
        public string Translation { get; set; }
        public string Rotation { get; set; }
        public string Timestamp { get; set; }
        public string Path { get; set; }
        public string Cluster { get; set; }
    }

    public class ZebPanoXML
    {
        private const string s_XMLName = "camera_positions";

        private IList<ImageXMLData> m_ImageData;

        private readonly string m_CameraType;
        private readonly string m_CameraName;

        public ZebPanoXML(IList<ImageXMLData> imageData, string cameraName, string cameraType)
        {
            m_ImageData = imageData;
            m_CameraType = cameraType;
            m_CameraName = cameraName;
        }

        public void WriteXML(string outputFilePath, string outputFolder, string imageFolderPath, string fileNameSuffix)
        {
            // Keeps only the image folder's last component as a ./name/ prefix, so C:\scans\imgs\
            // becomes ./imgs/; only the platform separator is trimmed before taking that
            // component.
            var imageFolderRelativePath = "./" + Path.GetFileName(imageFolderPath.TrimEnd(Path.DirectorySeparatorChar)) + "/";

            var xml_doc = new XDocument(
                new XDocumentType("Camera", "", "", null),
                new XElement("Camera",
                    new XAttribute("scanPositions", m_ImageData.Count),
                    new XAttribute("version", 1),
                    new XElement("CameraInfo",
                    new XElement("Name", m_CameraName),
                    new XElement("Type", m_CameraType)),
                    new XElement("CameraTrajectory",
                        m_ImageData.Select((x, index) =>
                        {
                            var el = new XElement("ImageFrame",
                                new XElement("Name", "Image" + (index + 1)),
                                new XElement("Translation", x.Translation),
                                new XElement("Rotation", x.Rotation),
                                new XElement("Timestamp", x.Timestamp),
                                new XElement("Path", imageFolderRelativePath + Path.GetFileName(x.Path)));
                            // The cluster attribute is added only when the record has a cluster
                            // value.
                            if (x.Cluster != null) el.Add(new XAttribute("cluster", x.Cluster));
                            return el;
                        })

                )));

            if (string.IsNullOrEmpty(outputFilePath))
            {
                // Without an explicit path, the suffix _a gives camera_positions_a.xml inside
                // outputFolder.
                outputFilePath = Path.Combine(outputFolder, s_XMLName + fileNameSuffix + ".xml");
            }

            xml_doc.Save(outputFilePath);
        }
    }
}
