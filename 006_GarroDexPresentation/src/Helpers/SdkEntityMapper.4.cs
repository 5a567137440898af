using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using AutoMapper;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Interfaces;
using ComponentOutput = SdkEntities.ComponentOutput;
using ComponentOutputData = GarroDex.Presentation.DataModels.Probe.ComponentOutputData;
using IComponentOutput = SdkEntities.IComponentOutput;
using ILaserLineProbeV4 = SdkEntities.ILaserLineProbeV4;
using ILaserLineProbeV6 = SdkEntities.ILaserLineProbeV6;
using LaserLineV6ProbeModel = GarroDex.Presentation.DataModels.Probe.LaserLineV6ProbeModel;
using LaserLineV4ProbeModel = GarroDex.Presentation.DataModels.Probe.LaserLineV4ProbeModel;
using LaserLineV2ProbeModel = GarroDex.Presentation.DataModels.Probe.LaserLineV2ProbeModel;
using LaserLineV5ProbeModel = GarroDex.Presentation.DataModels.Probe.LaserLineV5ProbeModel;
using LaserLineV1ProbeModel = GarroDex.Presentation.DataModels.Probe.LaserLineV1ProbeModel;
using LlpV4ProbeData = GarroDex.Presentation.DataModels.Probe.LlpV4ProbeData;
using LlpV4SettingModel = GarroDex.Presentation.DataModels.Probe.LlpV4SettingModel;
using LlpV5SettingModel = GarroDex.Presentation.DataModels.Probe.LlpV5SettingModel;
using LlpV6SettingModel = GarroDex.Presentation.DataModels.Probe.LlpV6SettingModel;

namespace GarroDex.Presentation.Helpers
{
    [ExcludeFromCodeCoverage]
    public sealed class SdkEntityMapper
    {
        /// <summary>
        /// All maps are built once per instance. The configuration is checked when CreateMapper
        /// runs, so any map added here must be complete before that call.
        /// </summary>
        public SdkEntityMapper()
        {
            MapperConfiguration mapperConfig = new(config =>
            {
                // When the probe reports no algorithm list (null), every LlpScanAlgorithms value
                // is offered instead. An empty array is kept as it is, so the probe then offers no
                // choices. Each reported value is cast by number, so the SDK and LlpScanAlgorithms
                // numbering must stay aligned.
                config.CreateMap<ILaserLineProbe, LaserLineV1ProbeModel>()
                      .ForMember(
                           propertyExpression: dest => dest.ScanAlgorithm,
                           memberOptions: opts => opts.MapFrom(
                               src => src.AvailableAlgorithms != null
                                   ? src.AvailableAlgorithms.Select(selector: x => (LlpScanAlgorithms)x).ToArray()
                                   : (LlpScanAlgorithms[])Enum.GetValues(typeof(LlpScanAlgorithms))));

                // Same null fallback as the V1 map, applied to both algorithms and densities. A
                // reported density is cast by number into LlpScanDensities, so a value with no
                // matching member passes through unnamed instead of failing.
                config.CreateMap<ILaserLineProbe, LaserLineV2ProbeModel>()
                      .ForMember(
                           propertyExpression: dest => dest.ScanAlgorithm,
                           memberOptions: opts => opts.MapFrom(
                               src => src.AvailableAlgorithms != null
                                   ? src.AvailableAlgorithms.Select(selector: x => (LlpScanAlgorithms)x).ToArray()
                                   : (LlpScanAlgorithms[])Enum.GetValues(typeof(LlpScanAlgorithms))))
                      .ForMember(
                           propertyExpression: dest => dest.ScanDensity,
                           memberOptions: opts => opts.MapFrom(
                               src => src.AvailableScanDensities != null
                                   ? src.AvailableScanDensities.Select(selector: x => (LlpScanDensities)x).ToArray()
                                   : (LlpScanDensities[])Enum.GetValues(typeof(LlpScanDensities))));

                // ComponentID is cast to int because the destination ComponentId is an int. The
                // remaining members are matched by name.
                config.CreateMap<ComponentOutput, ComponentOutputData>()
                      .ForMember(
                           propertyExpression: dest => dest.ComponentId,
                           opts => opts.MapFrom(mapExpression: x => (int)x.ComponentID));

                // Enum.GetValues(...).Cast<T>().ToArray() gives the same full list as the direct
                // array cast used in the V1 and V2 maps. Either form works when a fallback is
                // needed.
                config.CreateMap<ILaserLineProbeV4, LaserLineV4ProbeModel>()
                      .ForMember(
                           propertyExpression: dest => dest.ScanAlgorithm,
                           memberOptions: opts => opts.MapFrom(
                               src => src.AvailableAlgorithms != null
                                   ? src.AvailableAlgorithms.Select(selector: x => (LlpScanAlgorithms)x).ToArray()
                                   : Enum.GetValues(typeof(LlpScanAlgorithms)).Cast<LlpScanAlgorithms>()
                                         .ToArray()))
                      .ForMember(
                           propertyExpression: dest => dest.ScanDensity,
                           memberOptions: opts => opts.MapFrom(
                               src => src.AvailableScanDensities != null
                                   ? src.AvailableScanDensities.Select(selector: x => (LlpScanDensities)x).ToArray()
                                   : Enum.GetValues(typeof(LlpScanDensities)).Cast<LlpScanDensities>().ToArray()));

                // ReverseMap also registers the LaserLineV4ProbeModel to LlpV4ProbeData direction,
                // so members added to either type take part in both directions of the mapping.
                config.CreateMap<LlpV4ProbeData, LaserLineV4ProbeModel>()
                      .ReverseMap();

                // Turns stored setting ids back into SDK settings. Each id is cast by number to
                // the Velnonor enum, so an id saved under one numbering is read under the current
                // one without any check.
                config.CreateMap<LlpV4SettingModel, ILaserLineProbeSettings>()
                      .ForMember(
                           propertyExpression: dest => dest.ScanDensity,
                           memberOptions: opts => opts.MapFrom(src => (VelnonorScanDensity)src.ScanDensityId))
                      .ForMember(
                           propertyExpression: dest => dest.ScanAlgorithm,
                           memberOptions: opts => opts.MapFrom(src => (VelnonorScanAlgorithm)src.AlgorithmsId))
                      .ForMember(
                           propertyExpression: dest => dest.ScanRate,
                           memberOptions: opts => opts.MapFrom(src => (VelnonorScanRate)src.ScanRatesId));

                config.CreateMap<ILaserLineProbeV6, LaserLineV6ProbeModel>()
                      .ForMember(
                           propertyExpression: dest => dest.ScanAlgorithm,
                           memberOptions: opts => opts.MapFrom(
                               src => src.AvailableAlgorithms != null
                                   ? src.AvailableAlgorithms.Select(selector: x => (LlpScanAlgorithms)x).ToArray()
                                   : Enum.GetValues(typeof(LlpScanAlgorithms)).Cast<LlpScanAlgorithms>()
                                         .ToArray()))
                      .ForMember(
                           propertyExpression: dest => dest.ScanDensity,
                           memberOptions: opts => opts.MapFrom(
                               src => src.AvailableScanDensities != null
                                   ? src.AvailableScanDensities.Select(selector: x => (LlpScanDensities)x).ToArray()
                                   : Enum.GetValues(typeof(LlpScanDensities)).Cast<LlpScanDensities>().ToArray()));

                // The V6 setting map produces the same three members as the V4 and V5 maps, only
                // in a different order, which does not affect the result.
                config.CreateMap<LlpV6SettingModel, ILaserLineProbeSettings>()
                      .ForMember(
                           propertyExpression: dest => dest.ScanAlgorithm,
                           memberOptions: opts => opts.MapFrom(src => (VelnonorScanAlgorithm)src.AlgorithmsId))
                      .ForMember(
                           propertyExpression: dest => dest.ScanRate,
                           memberOptions: opts => opts.MapFrom(src => (VelnonorScanRate)src.ScanRatesId))
                      .ForMember(
                           propertyExpression: dest => dest.ScanDensity,
                           memberOptions: opts => opts.MapFrom(src => (VelnonorScanDensity)src.ScanDensityId));

                config.CreateMap<LlpV5SettingModel, ILaserLineProbeSettings>()
                      .ForMember(
                           propertyExpression: dest => dest.ScanDensity,
                           memberOptions: opts => opts.MapFrom(src => (VelnonorScanDensity)src.ScanDensityId))
                      .ForMember(
                           propertyExpression: dest => dest.ScanAlgorithm,
                           memberOptions: opts => opts.MapFrom(src => (VelnonorScanAlgorithm)src.AlgorithmsId))
                      .ForMember(
                           propertyExpression: dest => dest.ScanRate,
                           memberOptions: opts => opts.MapFrom(src => (VelnonorScanRate)src.ScanRatesId));
            });

            // Every conversion goes through this IMapper, so it has to be created after all
            // CreateMap calls in the configuration above.
            Mapper = mapperConfig.CreateMapper();
        }

        /// <summary>
        /// Exposes only the built mapper. The configuration stays private, so maps can only be
        /// added in this constructor.
        /// </summary>
        public IMapper Mapper { get; }
    }
}
