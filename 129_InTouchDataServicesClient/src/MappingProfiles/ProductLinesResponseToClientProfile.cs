/*
 * Maps a license response onto a product line, filling Flavor from the license's Name while other
 * members map by matching names.
 */
using AutoMapper;
using InTouch.DataServicesV2.Api.Contracts.V1.Licenses.Responses;
using InTouch.DTO;

namespace InTouch.DataServicesClient.MappingProfiles;

public class ProductLinesResponseToClientProfile : Profile
{
    public ProductLinesResponseToClientProfile()
    {
        CreateMap<LicenseResponse, ProductLine>()
            .ForMember(d => d.Flavor, s =>
            {
                s.MapFrom(x => x.Name);
            });
    }
}
