/*
 * Maps an application version response onto an app-with-related-apps DTO. Version becomes
 * FullVersion, the related apps are reduced to just their names, and other members map by matching
 * name.
 */
using System.Linq;
using AutoMapper;
using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;
using InTouch.DTO;

namespace InTouch.DataServicesClient.MappingProfiles;

public class AppInfoResponseToClientProfile : Profile
{
    public AppInfoResponseToClientProfile()
    {
        CreateMap<ApplicationVersionResponse, AppWithRelatedApps>()
            .ForMember(d => d.FullVersion, s =>
            {
                s.MapFrom(x => x.Version);
            })
            .ForMember(d => d.RelatedApps, s =>
            {
                s.MapFrom(x => x.RelatedApps.Select(a => a.Name));
            });
    }
}
