/*
 * Maps the SalesForce license and license DTOs onto their catalog query types using only same-name
 * member matching.
 */
using AutoMapper;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Requests.Queries;
using InTouch.DTO;

namespace InTouch.DataServicesClient.MappingProfiles;

public class LicensesToQueryProfile : Profile
{
    public LicensesToQueryProfile()
    {
        CreateMap<SalesForceLicense, SalesForceLicenseQuery>();
        CreateMap<License, LicenseFilterQuery>();
    }
}
