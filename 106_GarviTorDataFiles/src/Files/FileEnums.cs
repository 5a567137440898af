/*
 * Defines two enums for the data files: one sorts a scan as mobile, static or unknown, and one
 * names the source of a reference point, with readable display text on each member.
 */
using System.ComponentModel;

namespace GarviTor.DataFiles.Files
{
    public enum ScanType
    {
        Mobile,
        Static,
        Unknown
    }

    /// <summary>
    /// The Description attribute keeps a readable label apart from the member name, so renaming a
    /// member leaves its label unchanged.
    /// </summary>
    public enum ReferencePointType
    {
        [Description("Reference User Event")]
        ReferenceEvent,
        [Description("Static User Event")]
        StaticEvent,
        [Description("Stationary Period")]
        StationaryPeriod,
        [Description("Reflective Target")]
        ReflectiveTarget,
        [Description("Point 0")]
        Point0,
        [Description("Control Point")]
        ControlPoint,
        [Description("Control Point Marker File")]
        ControlPointMarkerFile,
        [Description("Edit")]
        Edit,
        [Description("Position And Heading")]
        PositionAndHeading,
        [Description("Position Only")]
        PositionOnly,
        [Description("Registration Input")]
        RegistrationInput,
        [Description("SLAM Reference Points")]
        SlamReferencePoints,
        /// <summary>
        /// Values are implicit, so inserting a member before Unknown shifts the numbers of all
        /// later members.
        /// </summary>
        [Description("Unknown")]
        Unknown
    }
}
