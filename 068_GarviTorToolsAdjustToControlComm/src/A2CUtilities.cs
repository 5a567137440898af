/*
 * Defines the two adjustment methods, each tagged with a lowercase text label via Description.
 */
using System.ComponentModel;

namespace GarviTor.Tools.AdjustToControl.Common;

public class A2CUtilities
{
    public enum A2CMethod
    {
        [Description("rigid")] Rigid,
        [Description("nonrigid")] NonRigid
    }
}
