/*
 * Maps a per-license available-app response onto license info. BuildVersion is taken from
 * FullVersion and Status from LicenseEntitlement, and the remaining members are matched by name.
 */
using AutoMapper;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;
using InTouch.DTO;

namespace InTouch.DataServicesClient.MappingProfiles;

public class LicensesToResponseProfile : Profile
{
    public LicensesToResponseProfile()
    {
        CreateMap<AvailableAppPerLicenseResponse, LicenseInfo>()
            .ForMember(d => d.BuildVersion, s =>
            {
                s.MapFrom(x => x.FullVersion);
            })
            .ForMember(d => d.Status, s =>
            {
                s.MapFrom(x => x.LicenseEntitlement);
            });
    }
}
