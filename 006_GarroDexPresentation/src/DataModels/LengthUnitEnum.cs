/*
 * Length units offered for display; LengthUnitEnumToTextConverter, set by the TypeConverter
 * attribute, supplies their text.
 */
using System.ComponentModel;
using GarroDex.Presentation.Converters;

namespace GarroDex.Presentation.DataModels
{
    [TypeConverter(typeof(LengthUnitEnumToTextConverter))]
    public enum LengthUnitEnum
    {
        Millimeter,
        Microns,
        Inch,
        Thou
    }
}
