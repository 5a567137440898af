using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using UtilitiesLib.Extensions;
using UtilitiesLib;
using System.ComponentModel;

namespace DataModel.Monitoring
{
    public enum AlarmMode
    {
        /// <summary>
        /// AlarmMode values are saved to XML as their integer position, so reordering or inserting
        /// members changes how existing alarm files load.
        /// </summary>
        Positive, Negative, PositiveAndNegative, None
    }
    public enum AlarmType
    {
        /// <summary>
        /// Saved as an integer in alarm files, so the member order must stay fixed.
        /// </summary>
        Warning, Alarm
    }
    public class Alarm : INotifyPropertyChanged
    {
        /// <summary>
        /// Element name used for the root of every saved alarm document.
        /// </summary>
        public const string XMLName = "Alarm";
        /// <summary>
        /// Appended to the comparison file name to build the alarm file name, so one comparison
        /// maps to one alarm file.
        /// </summary>
        const string FileSuffix = "_Alarm";

        private IProject m_Project;
        private string m_Directory;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Attribute names written by ToXML and read by the loading constructor; changing one
        /// breaks loading of files already saved.
        /// </summary>
        private static class XMLNames
        {
            public const string FileName = "FileName";
            /// <summary>
            /// The attribute is named AverageChange while the constant is AverageThickness; saved
            /// files use the string value.
            /// </summary>
            public const string AverageThickness = "AverageChange";
            public const string AlarmThreshold = "AlarmThreshold";
            public const string AlarmMode = "AlarmMode";
            public const string AlarmType = "AlarmType";
            public const string Cleared = "Cleared";
            public const string ClearedDate = "ClearedDate";
        }

        /// <summary>
        /// The filename of the comparison file that was analysed
        /// </summary>
        public string FileName { get; private set; }
        /// <summary>
        /// The average thickness measured for the comparison file 
        /// </summary>
        public double AverageChange { get; private set; }
        /// <summary>
        /// The threshold for alarms
        /// </summary>
        public double AlarmThreshold { get; private set; }

        /// <summary>
        ///The alarm setings used to decide alarm triggering
        /// </summary>
        public AlarmMode AlarmSetting { get; private set; }

        /// <summary>
        /// An alarm will either be a Warning or a critical Alarm
        /// </summary>
        public AlarmType AlarmType { get; private set; }

        /// <summary>
        /// Indicates if this Alarm has been cleared
        /// </summary>
        public bool Cleared { get; private set; }

        /// <summary>
        /// A recorded datetime for when this Alarm was cleared
        /// </summary>
        public DateTime ClearedDate { get; private set; }

        /// <summary>
        /// Only set by the loading constructor; an alarm built with the other constructor has a
        /// null Description.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Mark this Alarm (AlarmEvent) as cleared
        /// </summary>
        public void Clear()
        {
            this.Cleared = true;
            this.ClearedDate = DateTime.Now;
            // Saves to m_Directory; for an alarm loaded from file this is the folder, relative to
            // the project directory, that the file was read from.
            this.Save(m_Directory);
            //when the alarm is cleared this event is raise to remove it from UI list
            // IsActive will return false when this is raise because the alarm should be cleared
            // otherwise its a problem. 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActive)));
        }
        /// <summary>
        /// checks if this Alarm (AlarmEvent) has been triggered but not cleared
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.IsTriggered && Cleared == false;
            }
        }

        /// <summary>
        /// checks if the setting used to create this Alarm (AlarmEvent) are currently active and
        /// given the average change (from the change map) the alarm would or would not be triggered (raised)
        /// </summary>
        public bool IsTriggered
        {
            get
            {
                bool alarmTriggered = false;

                // Strictly greater than, so a change exactly equal to the threshold does not
                // trigger. Example: threshold 5, change 5.1 triggers; change 5 does not.
                if ((AlarmSetting == AlarmMode.Positive || AlarmSetting == AlarmMode.PositiveAndNegative) && AverageChange > AlarmThreshold)
                {
                    alarmTriggered = true;
                }
                else if ((AlarmSetting == AlarmMode.Negative || AlarmSetting == AlarmMode.PositiveAndNegative) && (AverageChange < (AlarmThreshold * -1)))
                {
                    alarmTriggered = true;
                }

                return alarmTriggered;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="alarmsDirectory"></param>
        /// <param name="averageThickness"></param>
        /// <param name="alarmThreshold"></param>
        /// <param name="alarmSetting"></param>
        /// <param name="project"></param>
        /// <param name="save"></param>
        public Alarm(string fileName, string alarmsDirectory, double averageThickness, double alarmThreshold, AlarmMode alarmSetting, AlarmType alarmType, IProject project, bool save = true)
        {
            this.m_Project = project;
            this.m_Directory = alarmsDirectory;
            FileName = fileName;
            AverageChange = averageThickness;
            AlarmThreshold = alarmThreshold;
            AlarmSetting = alarmSetting;
            this.AlarmType = alarmType;
            Cleared = false;
            // Writing to disk needs project to be non-null, because Save reads its
            // ProjectDirectory.
            if (save) { Save(m_Directory); }
        }

        /// <summary>
        /// Constructor (Deserialize from file using XML)
        /// </summary>
        /// <param name="project"></param>
        /// <param name="filePath"></param>
        public Alarm(IProject project, string filePath)
        {
            this.m_Project = project;

            XDocument alarmXML;

            #region Wait for File to Close
            // Polls until the file can be opened exclusively, so it is not read while another
            // writer still holds it. It gives up after about 15 seconds and then tries to load
            // anyway.
            DateTime timeOutTime = DateTime.Now;
            FileStream fs = null;
            // There is no delay between attempts, so the wait spins at full CPU until the file
            // opens or the timeout passes.
            while (true)
            {
                fs = null;

                FileInfo file = new FileInfo(filePath);

                try
                {
                    fs = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
                }
                catch (IOException)
                {
                    TimeSpan timeWaiting = DateTime.Now.Subtract(timeOutTime);
                    if (timeWaiting > TimeSpan.FromSeconds(15))
                        break;
                    else
                        continue;
                }

                if (fs != null)
                {
                    break;
                }
            }
            // Released before XDocument.Load opens the file again. Load would fail while this
            // exclusive handle is still open.
            fs?.Close();
            #endregion

            // A missing file raises FileLoadException here rather than FileNotFoundException.
            if (File.Exists(filePath))
            {
                alarmXML = XDocument.Load(filePath);
            }
            else
                throw new FileLoadException();

            var root = alarmXML.Root;
            this.m_Directory = RelativeFolder(project?.ProjectDirectory, filePath);
            // Throws NullReferenceException if the FileName attribute is absent.
            FileName = root.Attribute(XMLNames.FileName).Value;
            AverageChange = root.GetAttributeAs(XMLNames.AverageThickness, XmlConvert.ToDouble);
            AlarmThreshold = root.GetAttributeAs(XMLNames.AlarmThreshold, XmlConvert.ToDouble);
            // ToXML writes the enum as an integer, so this parse must accept numeric text.
            AlarmSetting = root.GetAttributeAsEnum<AlarmMode>(XMLNames.AlarmMode);
            AlarmType = root.GetAttributeAsEnum<AlarmType>(XMLNames.AlarmType);
            Cleared = root.GetAttributeAs("Cleared", bool.Parse);
            // The value is parsed with the current culture. A file saved under one regional format
            // may fail to load or load as a different date under another.
            ClearedDate = root.GetAttributeAs(XMLNames.ClearedDate, DateTime.Parse);
            // Example: Warning with change 3.456 and threshold 2 gives "Warning - Change: 3.46mm -
            // Threshold: 2mm".
            Description = this.AlarmType.ToString() + " - Change: " + Math.Round(this.AverageChange, 2).ToString() + "mm - Threshold: " + Math.Round(this.AlarmThreshold, 2).ToString() + "mm";
        }

        /// <summary>
        /// Folder of the given file, relative to the project directory when it lies inside it
        /// </summary>
        private static string RelativeFolder(string projectDirectory, string filePath)
        {
            string folder = Path.GetDirectoryName(filePath) ?? string.Empty;
            if (!string.IsNullOrEmpty(projectDirectory) && folder.StartsWith(projectDirectory, StringComparison.OrdinalIgnoreCase))
                folder = folder.Substring(projectDirectory.Length);
            return folder.TrimStart('\\', '/');
        }

        /// <summary>
        /// Core code for converting this object into an XML element
        /// </summary>
        /// <returns></returns>
        private XElement ToXML()
        {
            XElement root = new XElement(XMLName);
            root.SetAttributeValue(XMLNames.FileName, FileName);
            root.SetAttributeValue(XMLNames.AverageThickness, AverageChange);
            root.SetAttributeValue(XMLNames.AlarmThreshold, AlarmThreshold);
            root.SetAttributeValue(XMLNames.AlarmMode, (int)AlarmSetting);
            root.SetAttributeValue(XMLNames.AlarmType, (int)AlarmType);
            root.SetAttributeValue(XMLNames.Cleared, Cleared.ToString());
            // For an alarm that was never cleared, this writes DateTime.MinValue.
            root.SetAttributeValue(XMLNames.ClearedDate, ClearedDate);
            return root;
        }

        /// <summary>
        /// XML Serialization of this alarm
        /// </summary>
        /// <param name="folder"></param>
        public void Save(string folder)
        {
            XDocument xDocument = new XDocument();

            XElement xAlarmEvent = ToXML();


            xDocument.Add(xAlarmEvent);
            // The path is ProjectDirectory, then a backslash, then folder, then FileName with
            // "_Alarm.xml" appended. An existing file with that name is overwritten.
            xDocument.Save(Path.Combine(m_Project.ProjectDirectory + "\\" + folder, FileName + FileSuffix + ".xml"));
        }
    }
}
