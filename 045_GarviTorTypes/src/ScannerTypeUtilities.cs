/*
 * Builds filtered lists of ScannerType members as deferred LINQ queries: Ouster is dropped, then
 * Unknown, then camera variants found by their description text, and the results are mapped to
 * descriptions or member names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GarviTor.General.Extensions;

namespace GarviTor.Types
{
    public static class ScannerTypeUtilities
    {
        public static IEnumerable<ScannerType> GetOptionsWithoutOuster()
        {
            // Enum.GetValues gives one entry per named constant, so the aliases Undefined, None
            // and Unspecified add three more copies of the Unknown value.
            return from ScannerType x in Enum.GetValues(typeof(ScannerType))
                   where x != ScannerType.Ouster
                   select x;
        }

        public static IEnumerable<ScannerType> GetOptionsWithoutOusterOrUnknown()
        {
            // Filtering Unknown by value also removes its alias copies.
            return from x in GetOptionsWithoutOuster()
                   where x != ScannerType.Unknown
                   select x;
        }

        public static IEnumerable<string> GetDescriptionOptionsWithoutOuster()
        {
            return GetOptionsWithoutOuster().Select(o => o.Description());
        }

        public static IEnumerable<string> GetNameOptionsWithoutOusterOrUnknown()
        {
            return from x in GetOptionsWithoutOusterOrUnknown() select x.ToString();
        }

        public static IEnumerable<ScannerType> GetBaseOptions()
        {
            // The case-sensitive Contains drops RevoCam, RevoRTCam and Revo_SS_camera, whose
            // descriptions include "Camera".
            return from x in GetOptionsWithoutOusterOrUnknown() where !x.Description().Contains("Camera") select x;
        }

        public static IEnumerable<string> GetDescriptionsOfBaseOptions()
        {
            return GetBaseOptions().Select(o => o.Description());
        }

        public static bool HasUserEvents(this ScannerType type)
        {
            return type == ScannerType.Orbis;
        }
    }
}
