using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using LocalisationLib;
using PointsLib.Monitoring;

namespace PointsLib.Monitoring.Alarming
{
    /// <summary>
    /// Factory class used to create and serialise <see cref="IAlarm"/> un-managed types.
    /// </summary>
    public static class AlarmFactory
    {
        private static Dictionary<string, Type> _type_mapping;
        /// <summary>
        /// Built lazily on first access from the types found in this assembly.
        /// </summary>
        private static Dictionary<string, Type> typeMapping
        {
            get
            {
                if (_type_mapping == null)
                    generateTypeDictionary();
                return _type_mapping;
            }
            set { _type_mapping = value; }
        }

        /// <summary>
        /// Gets the dictionary of localised names and equivalent <see cref="Type"/>.
        /// </summary>
        public static IDictionary<string, Type> LocalisedNames
            => typeMapping.Values.Select(tp => new KeyValuePair<string, Type>(((BaseAlarmTypeAttribute)tp.GetCustomAttributes
                   (typeof(BaseAlarmTypeAttribute), true).FirstOrDefault()).LocalisedTypeName, tp)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        /// <summary>
        /// Creates a new displacement alarm.
        /// </summary>
        /// <param name="displacement_threshold">The displacement threshold to be used in the alarm, expressed in metres.</param>
        /// <param name="survey_area_reference_points">The 3D point set representative of the reference scan.</param>
        /// <param name="alarm_points">The set of points to be included in the alarm.</param>
        /// <returns>The newly created <see cref="DisplacementAlarm"/>.</returns>
        public static IAlarm CreateDisplacementAlarm(double displacement_threshold, I3DIndexedPointSet<IMonitorable> survey_area_reference_points,
                         IEnumerable<IMonitorable> alarm_points)
        {
            return new DisplacementAlarm(displacement_threshold, survey_area_reference_points, alarm_points);
        }

        /// <summary>
        /// Deserialises an <see cref="IAlarm"/> from the given path, using the extension to determine the type serialised.
        /// </summary>
        /// <param name="path">The path to look for the serialised <see cref="IAlarm"/>.</param>
        /// <returns>The deserialised <see cref="IAlarm"/>.</returns>
        public static IAlarm DeserialiseFromPath(string path, I3DIndexedPointSet<IMonitorable> survey_area_reference_points)
        {
            if (path == null) throw new ArgumentNullException("path");

            // The extension is lower-cased, so registered extensions must be lower case, such as
            // ".almd", to be found.
            string ext = Path.GetExtension(path).ToLowerInvariant();
            // An unknown extension throws FileFormatException instead of a lookup failure.
            if (!typeMapping.ContainsKey(ext)) throw new FileFormatException();

            Type t = typeMapping[ext];
            DataContractSerializer ser = new DataContractSerializer(t);

            BaseAlarmTypeAttribute attrib = (BaseAlarmTypeAttribute)t.GetCustomAttributes(typeof(BaseAlarmTypeAttribute), true).FirstOrDefault();
            // The named method must be public and static and take the path and the reference set,
            // in that order; otherwise the call fails at run time.
            IAlarm s = (IAlarm)t.GetMethod(attrib.LoadStaticMethod,
                                            BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] { path, survey_area_reference_points });

            return s;
        }

        private static void generateTypeDictionary()
        {
            // Only types implementing IAlarm and carrying the attribute are mapped; two types with
            // the same extension make ToDictionary throw.
            typeMapping = Assembly.GetExecutingAssembly().GetTypes().Where(tp => tp.GetInterfaces().Contains(typeof(IAlarm))
                                                                                && tp.IsDefined(typeof(BaseAlarmTypeAttribute))).
                                                                Select(tp => new KeyValuePair<string, Type>(((BaseAlarmTypeAttribute)tp.GetCustomAttributes
                                                                (typeof(BaseAlarmTypeAttribute), true).FirstOrDefault()).Extension, tp))
                                                                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
    }
}
