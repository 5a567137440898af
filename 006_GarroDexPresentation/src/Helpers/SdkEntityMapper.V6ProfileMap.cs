/*
 * Registers an AutoMapper map from a laser line probe to its V6 presentation model. Members with
 * matching names map by convention. The three capability lists are cast element by element to the
 * presentation enums, and a null source list is replaced by every declared value of that enum.
 */
using System;
using System.Linq;
using AutoMapper;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Helpers
{
    /// <summary>
    /// Provides profiles for mapping GarroDex.SDK entities to/from presentation models.
    /// </summary>
    public sealed partial class SdkEntityMapper : Profile
    {
        /// <summary>
        /// Defines how to map a <see cref="ILaserLineProbe"/> into a <see cref="LaserLineV6ProbeModel"/>.
        /// </summary>
        public SdkEntityMapper()
        {
            // A null source list becomes the full set from Enum.GetValues. An empty but non-null
            // list stays empty. Each element is cast by underlying value, not matched by name.
            CreateMap<ILaserLineProbe, LaserLineV6ProbeModel>().ForMember(dest => dest.AvailableAlgorithms,
                opts => opts.MapFrom(src => src.AvailableAlgorithms != null
                    ? src.AvailableAlgorithms.Select(x => (LlpScanAlgorithms) x).ToArray()
                    : (LlpScanAlgorithms[]) Enum.GetValues(typeof(LlpScanAlgorithms)))).ForMember(
                dest => dest.AvailableScanDensities,
                opts => opts.MapFrom(src => src.AvailableScanDensities != null
                    ? src.AvailableScanDensities.Select(x => (LlpScanDensities) x).ToArray()
                    : (LlpScanDensities[]) Enum.GetValues(typeof(LlpScanDensities)))).ForMember(
                dest => dest.AvailableScanRates,
                opts => opts.MapFrom(src => src.AvailableScanRates != null
                    ? src.AvailableScanRates.Select(x => (LlpScanRates) x).ToArray()
                    : (LlpScanRates[]) Enum.GetValues(typeof(LlpScanRates))));
        }
    }
}
