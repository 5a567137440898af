using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;

using LocalisationLib;
using PointsLib;
using PointsLib.Monitoring;

namespace PointsLib.Monitoring.Alarming
{
    /// <summary>
    /// Describes an alarm used to detect areas in a survey having undergone past/predefined minimum threshold of displacement.
    /// </summary>
    [AlarmType(".almd", "Load", "DISPLACEMENT_ALARM")]
    [DataContract]
    public class DisplacementAlarm : IAlarm, IUniquelyIdentifiable, INotifyPropertyChanged
    {
        /// <summary>
        /// The metric value of the threshold of this alarm.
        /// </summary>
        [DataMember(Name = "DisplacementThreshold")]
        private double _displacement_threshold;

        /// <summary>
        /// The identifier of this alarm.
        /// </summary>
        [DataMember(Name = "UniqueID")]
        private Guid _guid;

        /// <summary>
        /// The indices of the points of this alarm.
        /// </summary>
        [DataMember(Name = "PointIndices")]
        private int[] _point_indices;

        /// <summary>
        /// The name of this monitoring alarm.
        /// </summary>
        [DataMember(Name = "Name")]
        private string _name;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Not serialised; Load must be given the reference set again to rebuild the point objects.
        /// </summary>
        private I3DIndexedPointSet<IMonitorable> _reference_set;
        /// <summary>
        /// Gets the 3D point set representative of the reference survey area containing the alarm points.
        /// </summary>
        public I3DIndexedPointSet<IMonitorable> SurveyReferenceSet => _reference_set;

        private HashSet<IMonitorable> _alarm_points;

        /// <summary>
        /// Gets or sets the value of the displacement threshold of this alarm; expressed in metres.
        /// </summary>
        public double DisplacementThreshold
        {
            get { return _displacement_threshold; }
            set
            {
                _displacement_threshold = value;
                notifyPropertyChanged("DisplacementThreshold");
            }
        }

        /// <summary>
        /// Gets or sets the value of the displacement threshold of this alarm; expressed in millimetres.
        /// </summary>
        public double DisplacementThresholdMillimetres
        {
            get { return _displacement_threshold * 1000.0; }
            set
            {
                // Setting through the metres property raises both change notifications; 25 mm
                // stores 0.025 m.
                DisplacementThreshold = value / 1000.0; //call to notify property change from here
                notifyPropertyChanged("DisplacementThresholdMillimetres");
            }
        }

        /// <summary>
        /// Gets or sets the name of this alarm.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; notifyPropertyChanged("Name"); }
        }

        /// <summary>
        /// Gets a set of points whose displacement is checked to be over the threshold of this alarm.
        /// </summary>
        public IEnumerable<IMonitorable> Points => _alarm_points;

        /// <summary>
        /// Gets the name of this type as it is represented in string format for the UI.
        /// </summary>
        /// <returns>The name of this type.</returns>
        public string PresentationName => _name + " (" + Localisation.locals.DISPLACEMENT_ALARM + ")";

        /// <summary>
        /// Gets the unique identifier of this alarm.
        /// This identifier is meant to identify this alarm independently of its serialisation state.
        /// </summary>
        public Guid UniqueReference => _guid;

        /// <summary>
        /// Creates a new instance of <see cref="DisplacementAlarm"/> of default displacement threshold (zero) and with no monitoring points.
        /// </summary>
        public DisplacementAlarm(I3DIndexedPointSet<IMonitorable> survey_area_reference_points, IEnumerable<IMonitorable> alarm_points)
            :this(0.0, survey_area_reference_points, alarm_points)
        { }

        /// <summary>
        /// Creates a new instance of <see cref="DisplacementAlarm"/> of the given values.
        /// </summary>
        /// <param name="displacement_threshold">The displacement threshold of this alarm.</param>
        /// <param name="survey_area_reference_points">The reference points of the survey area of this alarm.</param>
        /// <param name="alarm_points">The points that are effected by this alarm.</param>
        public DisplacementAlarm(double displacement_threshold, I3DIndexedPointSet<IMonitorable> survey_area_reference_points, IEnumerable<IMonitorable> alarm_points)
        {
            _displacement_threshold = displacement_threshold;
            _guid = Guid.NewGuid();

            _reference_set = survey_area_reference_points;
            _alarm_points = new HashSet<IMonitorable>(alarm_points);

            // Points are saved as positions in the reference set, so the same reference set, in
            // the same order, is required when loading.
            _point_indices = Enumerable.Range(0, _reference_set.Count).Where(i => _alarm_points.Contains(_reference_set[i])).ToArray();

            _name = Localisation.locals.DISPLACEMENT_ALARM;
        }

        /// <summary>
        /// Checks the status of this alarm using the given map of changes.
        /// </summary>
        /// <param name="pointset">The points whose displacement to use to check the effect of this alarm.</param>
        /// <returns></returns>
        public IAlarmStatus CheckStatus(IDisplacedPointSet<IDisplacedPoint> pointset)
        {
            if (pointset == null) throw new ArgumentNullException("pointset");

            var alarm_displacements = _alarm_points.Where(ap => pointset.ContainsReference(ap)).Select(ap => pointset.Map(ap)).ToList();
            //using sqr values to avoid sqrt computation
            return alarm_displacements.
                   Select(dp => dp.Displacement.SqMagnitude).DefaultIfEmpty(0.0).Average() > _displacement_threshold * _displacement_threshold 
                   ? AlarmStatusFactory.CreateTriggered(this, 1, alarm_displacements.Where(dp => dp.Displacement.SqMagnitude > _displacement_threshold * _displacement_threshold)) 
                   : AlarmStatusFactory.CreateUntriggered(this);
        }

        /// <summary>
        /// Saves this alarm to the given directory.
        /// </summary>
        /// <param name="directory">The save directory.</param>
        /// <returns>The full file path of the saved resource.</returns>
        public string Save(string directory)
        {
            if (directory == null) throw new ArgumentNullException("directory");
            if (!Directory.Exists(directory)) throw new ArgumentException("directory");

            DataContractSerializer ser = new DataContractSerializer(typeof(DisplacementAlarm));
            // The file is named after the identifier, so saving again overwrites the same file.
            directory = Path.Combine(directory, UniqueReference.ToString()) + ".almd";

            using (XmlWriter xw = XmlWriter.Create(directory))
                ser.WriteObject(xw, this);
            return directory;
        }

        private void notifyPropertyChanged([CallerMemberName] string property_name = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property_name));
        }

        /// <summary>
        /// Loads an alarm from the given path.
        /// </summary>
        /// <param name="path">The path to the serialised content of this alarm.</param>
        /// <returns></returns>
        public static DisplacementAlarm Load(string path, I3DIndexedPointSet<IMonitorable> survey_area_reference_points)
        {
            DataContractSerializer ser = new DataContractSerializer(typeof(DisplacementAlarm));
            DisplacementAlarm alarm;
            using (XmlReader xr = XmlReader.Create(path))
            {
                object o = ser.ReadObject(xr);
                alarm = o as DisplacementAlarm;
            }

            alarm._reference_set = survey_area_reference_points;
            // Rebuilds the point objects from stored indices; an index beyond the given reference
            // set fails here.
            alarm._alarm_points = new HashSet<IMonitorable>(alarm._point_indices.Select(i => alarm._reference_set[i]));
            return alarm;
        }
    }
}
