/*
 * Maps an available-app catalog response onto the app-with-related-apps DTO, purely by same-name
 * member matching.
 */
using AutoMapper;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;
using InTouch.DTO;

namespace InTouch.DataServicesClient.MappingProfiles;

public class RemoteCatalogResponseToClientProfile : Profile
{
    public RemoteCatalogResponseToClientProfile()
    {
        CreateMap<AvailableAppResponse, AppWithRelatedApps>();
    }
}
