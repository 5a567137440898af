/*
 * Scanner models that a pose file can come from, each paired with its display text through a
 * Description attribute. Their integer values follow declaration order starting at zero, so
 * inserting a member shifts every later value.
 */
using System.ComponentModel;

namespace GarviTor.Connect.Viewer
{
    public enum PoseFileScannerType
    {
        [Description("Revo")]
        Revo,
        [Description("Revo RT")]
        RevoRT,
        [Description("Horizon")]
        Horizon,
        [Description("Orbis")]
        Orbis,
        [Description("Orbis 1.5")]
        Orbis1p5,
        [Description("Insta X3")]
        InstaX3,
        [Description("M1")]
        M1,
        [Description("Horizon X3")]
        HorizonX3,
        [Description("Viston")]
        Viston,
        [Description("Viz")]
        Viz,
        [Description("Ambition")]
        Ambition,
        [Description("Depth")]
        Depth,
        [Description("Splash Colour")]
        SplashColour,
        [Description("ENABLED")]
        ENABLED
    }
}
