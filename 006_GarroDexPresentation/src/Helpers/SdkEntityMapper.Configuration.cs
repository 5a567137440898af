using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using AutoMapper;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Arm;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Helpers
{
    [ExcludeFromCodeCoverage]
    public sealed partial class SdkEntityMapper
    {
        // Setting model member <- SDK member, for the probe (its current values) and for a stored
        // profile, which name them alike. Each pair is mapped where the generation has the member.
        // Declared before Instance, whose initializer uses it.
        private static readonly (string Model, string Sdk)[] SettingMembers =
        {
            ("AlgorithmsId", "Algorithm"),
            ("NoiseThreshold", "LowThreshold"),
            ("PeakThreshold", "HighThreshold"),
            ("ScanRatesId", "ScanRate"),
            ("ScanDensityId", "ScanDensity"),
            ("ReflectionFilter", "ReflectionFilterOn"),
            ("ReflectionFilterValue", "ReflectionFilter"),
            ("MovementFilter", "MovementFilterOn"),
            ("MovementFilterValue", "MovementFilter")
        };

        /// <summary>
        /// The one mapper the services and view models share.
        /// </summary>
        public static SdkEntityMapper Instance { get; } = new SdkEntityMapper();

        /// <summary>
        /// All maps are built once per instance. The configuration is checked when CreateMapper
        /// runs, so any map added here must be complete before that call.
        /// </summary>
        public SdkEntityMapper()
        {
            MapperConfiguration mapperConfig = new(config =>
            {
                // When the probe reports no list (null), every value of the presentation enum is
                // offered instead. An empty array is kept as it is, so the probe then offers no
                // choices. Each reported value is cast by number, so the SDK and presentation
                // numbering must stay aligned.
                config.CreateMap<ILaserLineProbe, LaserLineProbeBaseModel>()
                      .ForMember(dest => dest.Model, opts => opts.MapFrom(src => src.ProbeModel.ToString()))
                      .ForMember(dest => dest.FirmwareVersion, opts => opts.MapFrom(src => src.FirmwareVersion.ToString(CultureInfo.InvariantCulture)))
                      .ForMember(dest => dest.RangeFinderOnOff, opts => opts.MapFrom(src => src.IsRangeFinderEnabled))
                      .ForMember(dest => dest.ShowVisibleLight, opts => opts.MapFrom(src => src.IsVisibleLightEnabled))
                      .ForMember(dest => dest.CustomSetting, opts => opts.Ignore())
                      .ForMember(
                           dest => dest.AvailableAlgorithms,
                           opts => opts.MapFrom(
                               src => src.AvailableAlgorithms != null
                                   ? src.AvailableAlgorithms.Select(selector: x => (LlpScanAlgorithms)x).ToArray()
                                   : (LlpScanAlgorithms[])Enum.GetValues(typeof(LlpScanAlgorithms))))
                      .IncludeAllDerived();

                config.CreateMap<ILaserLineProbe, LaserLineV1ProbeModel>();
                MapScanChoices(config.CreateMap<ILaserLineProbe, LaserLineV2ProbeModel>());
                MapScanChoices(config.CreateMap<ILaserLineProbe, LaserLineV3ProbeModel>());
                MapScanChoices(config.CreateMap<ILaserLineProbe, LaserLineV4ProbeModel>());
                MapScanChoices(config.CreateMap<ILaserLineProbe, LaserLineV5ProbeModel>());

                // The V6 probes add the precision and colour camera values; each is read through
                // the helpers that clamp it or fall back to a default.
                MapScanChoices(config.CreateMap<ILaserLineProbe, LaserLineV6ProbeModel>())
                      .ForMember(dest => dest.RangeFinderLaserOnOff, opts => opts.MapFrom(src => src.IsRangeFinderLaserEnabled))
                      .ForMember(dest => dest.LedEnabled, opts => opts.MapFrom(src => src.IsColorModeLedEnabled))
                      .ForMember(dest => dest.PrecisionMode, opts => opts.MapFrom(src => GetPrecisionMode(src)))
                      .ForMember(dest => dest.PrecisionWindow, opts => opts.MapFrom(src => GetPrecisionWindow(src)))
                      .ForMember(dest => dest.ColorAlgorithm, opts => opts.MapFrom(src => GetColorAlgorithm(src)))
                      .ForMember(dest => dest.ColorExposure, opts => opts.MapFrom(src => GetColorExposure(src)))
                      .ForMember(dest => dest.ColorBrightness, opts => opts.MapFrom(src => GetColorBrightness(src)))
                      .ForMember(dest => dest.ColorMaxAutoExposure, opts => opts.MapFrom(src => GetColorMaxAutoExposure(src)))
                      .ForMember(dest => dest.ColorMaxGain, opts => opts.MapFrom(src => GetColorMaxGain(src)));

                // The probe's current values and a stored scanner profile both become a setting
                // model of the probe's generation; the profile also carries its name and id.
                MapSetting(config.CreateMap<ILaserLineProbe, LlpV1SettingModel>());
                MapSetting(config.CreateMap<ILaserLineProbe, LlpV2SettingModel>());
                MapSetting(config.CreateMap<ILaserLineProbe, LlpV3SettingModel>());
                MapSetting(config.CreateMap<ILaserLineProbe, LlpV4SettingModel>());
                MapSetting(config.CreateMap<ILaserLineProbe, LlpV5SettingModel>());
                MapSetting(config.CreateMap<ILaserLineProbe, LlpV6SettingModel>())
                      .ForMember(dest => dest.AngularFilter, opts => opts.MapFrom(src => src.GetAngularThreshold()));

                MapSetting(config.CreateMap<ILaserLineProbeSettings, LlpV1SettingModel>()).ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.SettingName));
                MapSetting(config.CreateMap<ILaserLineProbeSettings, LlpV2SettingModel>()).ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.SettingName));
                MapSetting(config.CreateMap<ILaserLineProbeSettings, LlpV3SettingModel>()).ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.SettingName));
                MapSetting(config.CreateMap<ILaserLineProbeSettings, LlpV4SettingModel>()).ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.SettingName));
                MapSetting(config.CreateMap<ILaserLineProbeSettings, LlpV5SettingModel>()).ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.SettingName));
                MapSetting(config.CreateMap<ILaserLineProbeSettings, LlpV6SettingModel>())
                      .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.SettingName))
                      .ForMember(dest => dest.AngularFilter, opts => opts.MapFrom(src => src.AngularThreshold));

                // Ids and SDK values are cast by number between the Velnonor and presentation
                // enums, so an id saved under one numbering is read under the current one without
                // any check.
                config.CreateMap<VelnonorScanAlgorithm, LlpScanAlgorithms>().ConvertUsing(x => (LlpScanAlgorithms)x);
                config.CreateMap<VelnonorScanRate, LlpScanRates>().ConvertUsing(x => (LlpScanRates)x);
                config.CreateMap<VelnonorScanDensity, LlpScanDensities>().ConvertUsing(x => (LlpScanDensities)x);
                config.CreateMap<LlpScanAlgorithms, VelnonorScanAlgorithm>().ConvertUsing(x => (VelnonorScanAlgorithm)x);
                config.CreateMap<LlpScanRates, VelnonorScanRate>().ConvertUsing(x => (VelnonorScanRate)x);
                config.CreateMap<LlpScanDensities, VelnonorScanDensity>().ConvertUsing(x => (VelnonorScanDensity)x);
                // Turns setting models back into SDK settings. A member the generation lacks keeps
                // the SDK object's value.
                MapSettingBack(config.CreateMap<LlpV1SettingModel, ILaserLineProbeSettings>());
                MapSettingBack(config.CreateMap<LlpV2SettingModel, ILaserLineProbeSettings>());
                MapSettingBack(config.CreateMap<LlpV3SettingModel, ILaserLineProbeSettings>());
                MapSettingBack(config.CreateMap<LlpV4SettingModel, ILaserLineProbeSettings>());
                MapSettingBack(config.CreateMap<LlpV5SettingModel, ILaserLineProbeSettings>());
                MapSettingBack(config.CreateMap<LlpV6SettingModel, ILaserLineProbeSettings>())
                      .ForMember(dest => dest.AngularThreshold, opts => opts.MapFrom(src => src.AngularFilter));

                // Ethernet settings of an arm: DHCP on the device is the Dhcp type here.
                config.CreateMap<IEthernetNetworkInfo, NetworkConfigurationModel>()
                      .ForMember(dest => dest.IpConfig, opts => opts.MapFrom(src => src.DHCP ? IpConfigType.Dhcp : IpConfigType.Static))
                      .ForMember(dest => dest.Ip, opts => opts.MapFrom(src => src.IpAddress));
                config.CreateMap<NetworkConfigurationModel, IEthernetNetworkInfo>()
                      .ForMember(dest => dest.DHCP, opts => opts.MapFrom(src => src.IpConfig == IpConfigType.Dhcp))
                      .ForMember(dest => dest.IpAddress, opts => opts.MapFrom(src => src.Ip));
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

        // The generations V2 to V6 offer a choice of scan rates and densities; V2 to V5 also have
        // the high accuracy mode.
        private static IMappingExpression<ILaserLineProbe, TDest> MapScanChoices<TDest>(IMappingExpression<ILaserLineProbe, TDest> map)
            where TDest : LaserLineProbeBaseModel
        {
            map.ForMember(
                   "AvailableScanRates",
                   opts => opts.MapFrom(src => src.AvailableScanRates != null
                       ? src.AvailableScanRates.Select(x => (LlpScanRates)x).ToArray()
                       : (LlpScanRates[])Enum.GetValues(typeof(LlpScanRates))))
               .ForMember(
                   "AvailableScanDensities",
                   opts => opts.MapFrom(src => src.AvailableScanDensities != null
                       ? src.AvailableScanDensities.Select(x => (LlpScanDensities)x).ToArray()
                       : (LlpScanDensities[])Enum.GetValues(typeof(LlpScanDensities))));
            if (typeof(TDest).GetProperty("HighAccuracyMode") != null)
                map.ForMember("HighAccuracyMode", opts => opts.MapFrom(src => src.IsHighAccuracyEnabled));
            return map;
        }

        private static IMappingExpression<TSource, TDest> MapSetting<TSource, TDest>(IMappingExpression<TSource, TDest> map)
            where TDest : LlpBaseSettingModel
        {
            foreach (var (model, sdk) in SettingMembers.Where(m => typeof(TDest).GetProperty(m.Model) != null))
                map.ForMember(model, opts => opts.MapFrom(sdk));
            return map;
        }

        private static IMappingExpression<TSource, ILaserLineProbeSettings> MapSettingBack<TSource>(IMappingExpression<TSource, ILaserLineProbeSettings> map)
            where TSource : LlpBaseSettingModel
        {
            map.ForMember(dest => dest.SettingName, opts => opts.MapFrom(src => src.Name));
            foreach (var (model, sdk) in SettingMembers)
            {
                if (typeof(TSource).GetProperty(model) != null)
                    map.ForMember(sdk, opts => opts.MapFrom(model));
                else
                    map.ForMember(sdk, opts => opts.Ignore());
            }
            return map;
        }
    }
}
