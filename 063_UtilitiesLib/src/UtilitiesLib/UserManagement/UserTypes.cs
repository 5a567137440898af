/*
 * User types, each with a fixed English Description and a TranslatableDescription key. The
 * ResourceLocation attribute on the enum names the resource set where those keys are looked up.
 */
using System.ComponentModel;
using Utilities.Attributes;

namespace UtilitiesLib.UserManagement
{
    [ResourceLocation("UtilitiesLib.Localisation.UIStrings")]
    public enum UserTypes
    {
        /// <summary>
        /// None is value zero, so it is the default.
        /// </summary>
        [Description("None")]
        [TranslatableDescription("NONE")]
        None,
        [Description("Operator")]
        [TranslatableDescription("OPERATOR")]
        Operator,
        [Description("Management")]
        [TranslatableDescription("MANAGEMENT")]
        Management,
        [Description("Admin")]
        [TranslatableDescription("ADMIN")]
        Admin,
        [Description("Master")]
        [TranslatableDescription("MASTER")]
        Master
    }
}
