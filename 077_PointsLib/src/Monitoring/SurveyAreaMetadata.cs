using System.Runtime.Serialization;

namespace PointsLib.Monitoring
{
    /// <summary>
    /// Meta-data describing a point cloud that represents a survey area
    /// <seealso cref="SurveyScanMetadata"/>
    /// </summary>
    [DataContract(Name="SurveyAreaMetadata")]
    public class SurveyAreaMetadata
    {
        /// <summary>
        /// The data member names set the stored field names, so renaming the C# fields does not
        /// break stored files but changing these names does.
        /// </summary>
        [DataMember(Name ="Path")]
        private string m_Path;

        [DataMember(Name="Name")]
        private string m_Name;

        /// <summary>
        /// Not required, so files without this entry still load and leave the name null.
        /// </summary>
        [DataMember(Name = "MonitoringAreaName",IsRequired = false)]
        private string m_MonitoringAreaName;

        /// <summary>
        /// The display name of a survey area
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// The relative path of the survey area metadata file to the pcld file on disk
        /// </summary>
        public string Path
        {
            get
            {
                return m_Path;
            }
        }

        /// <summary>
        /// The name of a monitoring area associated with this survey area
        /// </summary>
        public string AssociatedMonitoringAreaName
        {
            get
            {
                return m_MonitoringAreaName;
            }

            set
            {
                this.m_MonitoringAreaName = value;
            }
        }

        /// <summary>
        /// Creates a new instance of a <see cref="SurveyAreaMetadata"/> class
        /// </summary>
        /// <param name="path">The path of the pcld file</param>
        /// <param name="name">The display name of the survey area</param>
        public SurveyAreaMetadata(string path, string name)
        {
            // Only the file name is kept; any folder part of the path is dropped, so
            // "data/area1.pcld" is stored as "area1.pcld".
            this.m_Path = System.IO.Path.GetFileName(path);
            this.m_Name = name;
        }

        /// <summary>
        /// The constructor that creates a new instance of a <see cref="SurveyAreaMetadata"/> class
        /// </summary>
        /// <param name="path">The path of the pcld file</param>
        /// <param name="name">The display name of the survey area</param>
        private SurveyAreaMetadata(string path, string name, string monitoringAreaName)
        {
            // Same path handling as the public constructor, so both factory methods store only the
            // file name.
            this.m_Path = System.IO.Path.GetFileName(path);
            this.m_Name = name;
            this.m_MonitoringAreaName = monitoringAreaName;
        }

        /// <summary>
        /// Creates a new instance of a <see cref="SurveyAreaMetadata"/> class
        /// </summary>
        /// <param name="path">The path of the pcld file</param>
        /// <param name="name">The display name of the survey area</param>
        /// <returns></returns>
        public static SurveyAreaMetadata CreateWithPathAndName(string path, string name)
        {
            return new SurveyAreaMetadata(path, name);
        }

        /// <summary>
        /// Creates a new instance of a <see cref="SurveyAreaMetadata"/> class
        /// </summary>
        /// <param name="path">The path of the pcld file</param>
        /// <param name="name">The display name of the survey area</param>
        /// <param name="monitoringAreaName">The name of the monitoring area that this class is associated with</param>
        /// <returns></returns>
        public static SurveyAreaMetadata CreateWithPathNameAndMonitoringAreaLink(string path, string name, string monitoringAreaName)
        {
            return new SurveyAreaMetadata(path, name, monitoringAreaName);
        }
    } 
}
