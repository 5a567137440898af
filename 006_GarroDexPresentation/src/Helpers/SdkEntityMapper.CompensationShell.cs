using Autofac;
using AutoMapper;
using GarroDex.DataModels.Temperature;
using GarroDex.Interfaces;
using GarroDex.Interfaces.Utilities.WallDetection;
using GarroDex.Presentation.DataModels.Measurement.PointBuffer;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Interfaces.Compensation;
using GarroDex.Presentation.Interfaces.Compensation.CompensationModels;
using GarroDex.Sdk;
using LlpVectors = GarroDex.Presentation.Interfaces.LlpVectors;
using GarroDex.Presentation.Messages;
using System.Diagnostics.CodeAnalysis;
using GarroDex.Presentation.Interfaces.Enumerations;

namespace GarroDex.Presentation.Helpers
{
    [ExcludeFromCodeCoverage]
    public sealed partial class SdkEntityMapper
    {
        
    }
}
