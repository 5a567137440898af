/*
 * AutoMapper extension methods that mark groups of destination members as ignored. Each returns
 * the same expression, so the calls can be chained inside one map configuration. Two of them apply
 * to maps from a laser-line probe into presentation models, and three apply to maps from setting
 * models back into probe settings. Ignored members are never assigned by the map, so they keep
 * whatever the destination object already holds. Configuration validation also does not report
 * them as unmapped.
 */
using System.Linq.Expressions;
using AutoMapper;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Probe;

namespace GarroDex.Presentation.Helpers
{
    public static class MappingExpressionExtensions
    {
        public static IMappingExpression<TSource, TDestination> IgnoreOnlyLlpBaseSettingModelMembers<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> mappingExpression)
            where TSource : ILaserLineProbe
            where TDestination : LlpBaseSettingModel
        {
            // The setting model's name, original name and the custom and current flags are left
            // untouched when probe data is mapped in.
            return mappingExpression
                .ForMember(dest => dest.IsCustomSetting, opt => opt.Ignore())
                .ForMember(dest => dest.OriginalName, opt => opt.Ignore())
                .ForMember(dest => dest.Name, opt => opt.Ignore())
                .ForMember(dest => dest.IsCurrentSetting, opt => opt.Ignore());
        }

        public static IMappingExpression<TSource, TDestination> IgnoreOnlyLaserLineProbeBaseModelMembers<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> mappingExpression)
            where TSource : ILaserLineProbe
            where TDestination : LaserLineProbeBaseModel
        {
            // The custom setting, the customizable flag, the new-image flag and the latest
            // calibrations on the base model are not filled from the probe.
            return mappingExpression
                .ForMember(dest => dest.CustomSetting, opt => opt.Ignore())
                .ForMember(dest => dest.IsCustomizableIProbe, opt => opt.Ignore())
                .ForMember(dest => dest.NewCustomImageLoaded, opt => opt.Ignore())
                .ForMember(dest => dest.LatestCalibrations, opt => opt.Ignore());
        }

        public static IMappingExpression<TSource, TDestination> IgnoreLaserLineProbeV5OnlySettingsMembers<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> mappingExpression)
            where TSource : LlpBaseSettingModel
            where TDestination : ILaserLineProbeSettings
        {
            // Only LaserIntensity is skipped here. The method names tie each group to probe
            // versions, and a map that needs several groups chains several of these calls.
            return mappingExpression
                .ForMember(dest => dest.LaserIntensity, opt => opt.Ignore())
                ;
        }

        public static IMappingExpression<TSource, TDestination> IgnoreLaserLineProbeV5V6OnlySettingsMembers<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> mappingExpression)
            where TSource : LlpBaseSettingModel
            where TDestination : ILaserLineProbeSettings
        {
            // The reflection filter value and its on/off switch are skipped together.
            return mappingExpression
                .ForMember(dest => dest.ReflectionFilterOn, opt => opt.Ignore())
                .ForMember(dest => dest.ReflectionFilter, opt => opt.Ignore())
                ;
        }

        public static IMappingExpression<TSource, TDestination> IgnoreLaserLineProbeV6OnlySettingsMembers<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> mappingExpression)
            where TSource : LlpBaseSettingModel
            where TDestination : ILaserLineProbeSettings
        {
            // Skips the angular threshold, both movement filter members, the high-density switch
            // and the maximum scan rate, five members in all.
            return mappingExpression
                .ForMember(dest => dest.AngularThreshold, opt => opt.Ignore())
                .ForMember(dest => dest.MovementFilter, opt => opt.Ignore())
                .ForMember(dest => dest.MovementFilterOn, opt => opt.Ignore())
                .ForMember(dest => dest.HighDensityOn, opt => opt.Ignore())
                .ForMember(dest => dest.MaxScanRate, opt => opt.Ignore())
                ;
        }
    }
}
