/*
 * Lists the description text of each GpsDataType value and maps such text back to its value, using
 * the Description and EnumValueFromDescription extension methods.
 */
using GarviTor.General.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.GPS
{
    public static class GpsDataTypeOptions
    {
        #region Public Properties

        public static List<string> GpsDataTypeCommandLineSwitches
        {
            get
            {
                return ((GpsDataType[])(typeof(GpsDataType).GetEnumValues())).Select(o => (o.Description())).ToList();
            }
        }

        #endregion Public Properties

        #region Public Methods

        public static bool GetGpsDataType(string gpsDataTypeName, out GpsDataType gpsDataType)
        {
            // This is assigned before the call because a ref argument must already hold a value.
            gpsDataType = GpsDataType.TrimbleCatalyst;
            return gpsDataTypeName.EnumValueFromDescription(ref gpsDataType);
        }

        #endregion Public Methods
    }
}
