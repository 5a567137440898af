/*
 * Marks an alarm type with a file extension and a static load method name, and supplies its
 * display name by looking up a resource key.
 */
using System.Text;
using PointsLib.Localisation;

namespace PointsLib.Monitoring.Alarming
{
    internal class AlarmTypeAttribute : BaseAlarmTypeAttribute
    {
        private string _alarm_type_resource;

        /// <summary>
        /// The lookup happens on every read, so the name follows the current UI culture of the
        /// resources.
        /// </summary>
        public override string LocalisedTypeName => locals.ResourceManager.GetString(_alarm_type_resource);

        public AlarmTypeAttribute(string extension, string loadstaticmethod, string alarm_type_resource)
            : base(extension, loadstaticmethod)
        {
            _alarm_type_resource = alarm_type_resource;
        }
    }


}
