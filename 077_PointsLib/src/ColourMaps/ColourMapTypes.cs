/*
 * Lists the colour map kinds, numbered from 1. Three members carry a display description and a
 * translation key, and the enum is tagged with a resource location for those keys.
 */
using Utilities.Attributes;

namespace PointsLib.ColourMaps
{
    [ResourceLocation("PointsLib.Localisation.UIStrings")]
    public enum ColourMapTypes
    {
        EightBlock = 1,
        /// <summary>
        /// Members without an explicit value follow on from the one before, so this one is 2.
        /// </summary>
        BlockedTargetCentered,
        [System.ComponentModel.Description("Gradient"), TranslatableDescription("GRADIENT")]
        Gradients,
        GreyScale,
        PPL,
        [System.ComponentModel.Description("Dynamic Gradient"), TranslatableDescription("DYNAMIC_GRADIENT")]        
        DynamicGradients,
        Blocked,
        [System.ComponentModel.Description("Shotcrete Thickness"), TranslatableDescription("SHOTCRETE_THICKNESS")]        
        ShotcreteThickness
    }
}
