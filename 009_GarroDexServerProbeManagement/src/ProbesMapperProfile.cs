/*
 * Registers the AutoMapper maps between the flat probe record and the probe class hierarchy, in
 * both directions, along with the compensation and laser line profile records. Going in, each
 * probe subtype has its own map, and the subtype maps take their shared settings from the base
 * Probe map. Going out, each subtype map sets aside the record members that subtype has no value
 * for.
 */
using AutoMapper;

namespace GarroDex.Server.ProbeManagement
{
    internal class ProbesMapperProfile : Profile
    {
		public ProbesMapperProfile()
        {
			// Compensations from the record are added by the service through AddCompensation, one
			// by one, so no map copies them into the probe's list.
			CreateMap<ProbeDto, Probe>()
				.IncludeAllDerived()
				.ForMember(d => d.Compensations, opt => opt.Ignore());
			// Through IncludeAllDerived, each subtype map inherits the base map's Compensations
			// ignore, so none repeats it.
			CreateMap<ProbeDto, HardProbe>();
			CreateMap<ProbeDto, TouchProbe>();
			CreateMap<ProbeDto, SensorProbe>();
			// The record keeps the hard-probe view under a different name, so the pairing is set
			// here and reversed in the outgoing IntelligentProbe map.
			CreateMap<ProbeDto, IntelligentProbe>()
				.ForMember(d => d.AsHardProbe, opt => opt.MapFrom(s => s.IntelligentProbeAsHardProbe));
			CreateMap<ProbeDto, CustomProbe>();
			CreateMap<ProbeDto, SmrProbe>();
			// This probe is built through its constructor, with the serial number passed as
			// ToString text, instead of being default-constructed and filled.
			CreateMap<ProbeDto, LaserLineProbe>()
				.ConstructUsing(dto => new LaserLineProbe(dto.Name, dto.LaserLineProbeSerialNumber.ToString(), dto.LaserLineProbeModel))
				.ForMember(d => d.Mode, opt => opt.MapFrom(s => s.LaserLineProbeMode));

			CreateMap<CompensationDto, Compensation>();
			CreateMap<KnownMasterSphereDto, SphereCompensationSettings>();
			CreateMap<PlaneCompensationDto, PlaneCompensation>();

			// Id is never taken from the record, so a mapped profile keeps whatever Id it already
			// has.
			CreateMap<LaserLineProbeProfileDto, LaserLineProbeProfile>()
				.ForMember(x => x.Id, opt => opt.Ignore());

			// Record members left unconfigured here would be reported as unmapped by AutoMapper's
			// configuration check, so each outgoing map ignores them by name or through the helper
			// extensions.
			CreateMap<HardProbe, ProbeDto>()
				.IgnoreProbeSeat()
				.ForMember(d => d.IntelligentProbeAsHardProbe, opt => opt.Ignore())
				.ForMember(d => d.SerialNumber, opt => opt.Ignore())
				.ForMember(d => d.AuxiliarySwitchEnabled, opt => opt.Ignore())
				.ForMember(d => d.MinAssertTime, opt => opt.Ignore())
				.ForMember(d => d.DebounceTime, opt => opt.Ignore())
				.IgnoreLaserLineProbeMembers();
			CreateMap<TouchProbe, ProbeDto>()
				.ForMember(d => d.IntelligentProbeAsHardProbe, opt => opt.Ignore())
				.IgnoreLaserLineProbeMembers();
			CreateMap<SensorProbe, ProbeDto>()
				.IgnoreProbeSeat()
				.ForMember(d => d.IntelligentProbeAsHardProbe, opt => opt.Ignore())
				.ForMember(d => d.MinAssertTime, opt => opt.Ignore())
				.IgnoreLaserLineProbeMembers();
            CreateMap<IntelligentProbe, ProbeDto>()
				.ForMember(d => d.IntelligentProbeAsHardProbe, opt => opt.MapFrom(s => s.AsHardProbe))
				.ForMember(d => d.AuxiliarySwitchEnabled, opt => opt.Ignore())
				.ForMember(d => d.MinAssertTime, opt => opt.Ignore())
				.ForMember(d => d.DebounceTime, opt => opt.Ignore())
				.IgnoreLaserLineProbeMembers();
			CreateMap<CustomProbe, ProbeDto>()
				.ForMember(d => d.IntelligentProbeAsHardProbe, opt => opt.Ignore())
				.ForMember(d => d.AuxiliarySwitchEnabled, opt => opt.Ignore())
				.ForMember(d => d.MinAssertTime, opt => opt.Ignore())
				.ForMember(d => d.DebounceTime, opt => opt.Ignore())
				.IgnoreLaserLineProbeMembers();
			CreateMap<SmrProbe, ProbeDto>()
				.ForMember(d => d.IntelligentProbeAsHardProbe, opt => opt.Ignore())
				.ForMember(d => d.AuxiliarySwitchEnabled, opt => opt.Ignore())
				.ForMember(d => d.MinAssertTime, opt => opt.Ignore())
				.ForMember(d => d.DebounceTime, opt => opt.Ignore())
				.IgnoreLaserLineProbeMembers();

			// Here the prefixed laser line members are filled from the probe's own names, while
			// LaserLineProfiles is left unset.
			CreateMap<LaserLineProbe, ProbeDto>()
				.IgnoreNonLaserLineProbeMembers()
				.ForMember(d => d.LaserLineProbeSerialNumber, opt => opt.MapFrom(s => s.SerialNumber))
				.ForMember(d => d.LaserLineProbeModel, opt => opt.MapFrom(s => s.Model))
				.ForMember(d => d.LaserLineProbeMode, opt => opt.MapFrom(s => s.Mode))
				.ForMember(d => d.LaserLineProfiles, opt => opt.Ignore());

			// Compensation and profile records map back with matching member names only.
			CreateMap<Compensation, CompensationDto>();
			CreateMap<SphereCompensationSettings, KnownMasterSphereDto>();
			CreateMap<PlaneCompensation, PlaneCompensationDto>();

			CreateMap<LaserLineProbeProfile, LaserLineProbeProfileDto>();
		}
	}
}
