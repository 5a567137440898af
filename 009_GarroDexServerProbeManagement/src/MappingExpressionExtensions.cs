/*
 * Supplies AutoMapper configuration helpers for maps whose destination is ProbeDto, each marking a
 * fixed group of ProbeDto members as ignored. A profile calls them while defining a map from some
 * source type, so destination members that source cannot fill are skipped rather than reported as
 * unmapped when the configuration is validated. Each helper returns the expression it received, so
 * they chain with each other and with further ForMember calls.
 */
using AutoMapper;

namespace GarroDex.Server.ProbeManagement
{
    public static class MappingExpressionExtensions
    {
        /// <summary>
        /// Ignores the serial number, diameter, expansion, auxiliary switch and timing members;
        /// AutoMapper does not assign ignored members, so they keep whatever the destination
        /// ProbeDto instance already holds.
        /// </summary>
        public static IMappingExpression<TSource, ProbeDto> IgnoreNonLaserLineProbeMembers<TSource>(
            this IMappingExpression<TSource, ProbeDto> mappingExpression)
        {
            return mappingExpression
                .ForMember(d => d.IntelligentProbeAsHardProbe, opt => opt.Ignore())
                .ForMember(d => d.SerialNumber, opt => opt.Ignore())
                .ForMember(d => d.Diameter, opt => opt.Ignore())
                .ForMember(d => d.ExpansionCoefficient, opt => opt.Ignore())
                .ForMember(d => d.AuxiliarySwitchEnabled, opt => opt.Ignore())
                .ForMember(d => d.MinAssertTime, opt => opt.Ignore())
                .ForMember(d => d.DebounceTime, opt => opt.Ignore());
        }

        /// <summary>
        /// Ignores every laser-line member, including scan, filter, threshold, color, mode and
        /// profile settings, for sources that carry none of them.
        /// </summary>
        public static IMappingExpression<TSource, ProbeDto> IgnoreLaserLineProbeMembers<TSource>(
            this IMappingExpression<TSource, ProbeDto> mappingExpression)
        {
            return mappingExpression
                .ForMember(d => d.LaserLineProbeSerialNumber, opt => opt.Ignore())
                .ForMember(d => d.LaserLineProbeModel, opt => opt.Ignore())
                .ForMember(d => d.ScanRate, opt => opt.Ignore())
                .ForMember(d => d.ScanDensity, opt => opt.Ignore())
                .ForMember(d => d.Algorithm, opt => opt.Ignore())
                .ForMember(d => d.Exposure, opt => opt.Ignore())
                .ForMember(d => d.NoiseThreshold, opt => opt.Ignore())
                .ForMember(d => d.WidthThreshold, opt => opt.Ignore())
                .ForMember(d => d.PeakThreshold, opt => opt.Ignore())
                .ForMember(d => d.LaserIntensity, opt => opt.Ignore())
                .ForMember(d => d.ReflectionFilterEnabled, opt => opt.Ignore())
                .ForMember(d => d.ReflectionFilter, opt => opt.Ignore())
                .ForMember(d => d.MovementFilterEnabled, opt => opt.Ignore())
                .ForMember(d => d.MovementFilter, opt => opt.Ignore())
                .ForMember(d => d.AngularFilter, opt => opt.Ignore())
                .ForMember(d => d.RangeFinderEnabled, opt => opt.Ignore())
                .ForMember(d => d.RangeFinderLaserEnabled, opt => opt.Ignore())
                .ForMember(d => d.HighAccuracyEnabled, opt => opt.Ignore())
                .ForMember(d => d.ColorModeAvailable, opt => opt.Ignore())
                .ForMember(d => d.LaserLineProbeMode, opt => opt.Ignore())
                .ForMember(d => d.LedEnabled, opt => opt.Ignore())
                .ForMember(d => d.ColorExposure, opt => opt.Ignore())
                .ForMember(d => d.LaserLineProfiles, opt => opt.Ignore())
                .ForMember(d => d.HighDensityEnabled, opt => opt.Ignore())
                .ForMember(d => d.MaxScanRate, opt => opt.Ignore())
                .ForMember(d => d.DarkAndShinyMode, opt => opt.Ignore());
        }

        /// <summary>
        /// Ignores only Seat, so it can be chained after either group helper or used on its own.
        /// </summary>
        public static IMappingExpression<TSource, ProbeDto> IgnoreProbeSeat<TSource>(
            this IMappingExpression<TSource, ProbeDto> mappingExpression)
        {
            return mappingExpression
                .ForMember(d => d.Seat, opt => opt.Ignore());
        }
    }
}
