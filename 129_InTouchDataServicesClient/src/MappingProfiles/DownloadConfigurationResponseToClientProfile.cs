/*
 * Maps the storage download client configuration response onto the client's download configuration
 * DTO, relying entirely on AutoMapper's same-name member matching.
 */
using AutoMapper;
using InTouch.DataServicesClient.DTOs.Downloads;
using InTouch.DataServicesV2.Api.Contracts.V1.Authorizations.Responses;

namespace InTouch.DataServicesClient.MappingProfiles;

public class DownloadConfigurationResponseToClientProfile : Profile
{
    public DownloadConfigurationResponseToClientProfile()
    {
        CreateMap<StorageDownloadClientConfigurationResponse, DownloadConfiguration>();
    }
}
