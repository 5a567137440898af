using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using GarroDex.Interfaces;
using GarroDex.Net;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.DataModels.Enums;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Results;
using GarroDex.Presentation.Enums;
using GarroDex.Presentation.Extensions;
using GarroDex.Presentation.Interfaces;
using Armature = GarroDex.Interfaces.Armature;
using Header = GarroDex.Presentation.DataModels.Results.Header;
using MeasurementUnits = GarroDex.Presentation.Enums.MeasurementUnits;
using Target = GarroDex.Interfaces.Target;
using Vector = GarroDex.Interfaces.Vector;
using Vertex = GarroDex.Presentation.DataModels.Results.Vertex;

namespace GarroDex.Presentation.Helpers
{
    [ExcludeFromCodeCoverage]
    public sealed partial class SdkEntityMapper
    {
    }
}
