/*
 * Lists the description text of each GpsHeightType value and maps such text back to its value,
 * using the Description and EnumValueFromDescription extension methods.
 */
using System.Collections.Generic;
using GarviTor.General.Extensions;
using System.Linq;

namespace GarviTor.GPS
{
    public static class GpsHeightTypeOptions
    {
        #region Public Properties

        public static List<string> GpsHeightTypeDescriptions
        {
            get
            {
                return Enumerable.ToList(((GpsHeightType[])(typeof(GpsHeightType).GetEnumValues())).Select(o => (o.Description())));
            }
        }

        #endregion Public Properties

        #region Public Methods

        public static bool GetGpsHeightType(string gpsHeightTypeName, out GpsHeightType gpsHeightType)
        {
            // This is assigned before the call because a ref argument must already hold a value.
            gpsHeightType = GpsHeightType.Orthometric;
            return gpsHeightTypeName.EnumValueFromDescription(ref gpsHeightType);
        }

        #endregion Public Methods
    }
}
