using System;

namespace PointsLib.Monitoring.Alarming
{
    /// <summary>
    /// Base class providing custom metadata for certain properties of the inheriting alarm type.
    /// </summary>
    public abstract class BaseAlarmTypeAttribute : Attribute
    {
        /// <summary>
        /// Gets the localised type name of the inheriting type.
        /// </summary>
        public abstract string LocalisedTypeName { get; }

        /// <summary>
        /// The extension used to deserialise an alarm of the inheriting type.
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// The string to use as the deserialisation method of the inheriting alarm type.
        /// This field is a workaround for lack of support for interface static methods in C#, as it effectively enables
        /// a reflective call as if IAlarm type contained a <code>public static IAlarm Load(string path);</code> signature.
        /// </summary>
        public string LoadStaticMethod { get; set; }

        /// <summary>
        /// Constructs a new <see cref="BaseAlarmTypeAttribute"/> instance, populating the file extension and load method
        /// of the inheriting alarm type.
        /// </summary>
        /// <param name="extension">The extension used to deserialise an alarm of the inheriting type.</param>
        /// <param name="loadstaticmethod">The string to use as the deserialisation method of the inheriting alarm type.</param>
        public BaseAlarmTypeAttribute(string extension, string loadstaticmethod)
        {
            // These values drive type lookup by extension and the reflective load call in
            // AlarmFactory.
            Extension = extension;
            LoadStaticMethod = loadstaticmethod;
        }
    }
}
