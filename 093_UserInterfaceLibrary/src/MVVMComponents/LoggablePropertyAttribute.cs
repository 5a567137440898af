namespace UserInterfaceLibrary.MVVMComponents
{
    using System.ComponentModel;
    using System.Reflection;
    using UtilitiesLib.Logs;

    /// <summary>
    /// Property annotation to allow the value of a View model to be logged
    /// </summary>
    public class LoggablePropertyAttribute : Attribute
    {
        private string m_LogSource;

        /// <summary>
        /// The source of the log from the annotation
        /// </summary>
        public string LogSource
        {
            get
            {
                return m_LogSource;
            }
        }

        /// <summary>
        /// Method to aid with logging a view model property using the log attribute on a property
        /// </summary>
        /// <param name="obj">The view model that contains the property</param>
        /// <param name="args">The property changed arguments</param>
        public static void LogValue(object obj, PropertyChangedEventArgs args)
        {
            // Properties not found by name, including ones raised with an empty name, are ignored.
            if (args.PropertyName != null && obj.GetType().GetProperty(args.PropertyName) is PropertyInfo propInfo)
            {
                // Only properties carrying the attribute directly are logged; inherited attributes
                // are not looked up.
                var attribute = (LoggablePropertyAttribute?)propInfo.GetCustomAttributes(typeof(LoggablePropertyAttribute), false).FirstOrDefault();
                if (attribute == null)
                {
                    return;
                }
                var logSource = attribute.LogSource;
                Logger.LogPropertyValue(propInfo.GetValue(obj), logSource, propInfo.Name);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logSource">The source of the log</param>
        public LoggablePropertyAttribute(string logSource)
        {
            m_LogSource = logSource;
        }
    }
}
