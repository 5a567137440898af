/*
 * Maps the application manifest response and its nested response types onto the client's manifest
 * DTOs. The manifest's Version becomes FullVersionName. Each related application's version string
 * is parsed as a semantic version to fill its major, minor, patch and prerelease members, and
 * every other pair maps by matching member names.
 */
using AutoMapper;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;
using InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites.Responses;
using Semver;

namespace InTouch.DataServicesClient.MappingProfiles;

public class ManifestResponseToClientProfile : Profile
{
    /// <summary>
    /// Passed as the maximum length to every SemVersion.Parse call below, so the parser rejects
    /// longer version strings.
    /// </summary>
    private const int _maxVersionLength = 1024; //To prevent from Regex Denial of Service Attacks.

    public ManifestResponseToClientProfile()
    {
        CreateMap<ApplicationManifestResponse, Manifest>()
            .ForMember(d => d.FullVersionName, s =>
            {
                s.MapFrom(x => x.Version);
            });
        
        CreateMap<RelatedApplicationResponse, RelatedApp>()
            .ForMember(d => d.MajorBuildVersion, s =>
            {
                // Each of the four version members re-parses the same string. With
                // SemVersionStyles.Any, "2.5" parses as 2.5.0, giving Major 2, Minor 5, Patch 0
                // and an empty Prerelease. A string that cannot be parsed makes Parse throw, and
                // the map call fails.
                s.MapFrom(x => SemVersion.Parse(x.Version, SemVersionStyles.Any, _maxVersionLength).Major);
            })
            .ForMember(d => d.MinorBuildVersion, s =>
            {
                s.MapFrom(x => SemVersion.Parse(x.Version, SemVersionStyles.Any, _maxVersionLength).Minor);
            })
            .ForMember(d => d.PatchBuildVersion, s =>
            {
                s.MapFrom(x => SemVersion.Parse(x.Version, SemVersionStyles.Any, _maxVersionLength).Patch);
            })
            .ForMember(d => d.PreReleaseTokenBuildVersion, s =>
            {
                s.MapFrom(x => SemVersion.Parse(x.Version, SemVersionStyles.Any, _maxVersionLength).Prerelease);
            });

        CreateMap<FacesResponse, Font>();
        CreateMap<FaceResponse, Face>();
        CreateMap<ShortcutResponse, Shortcut>();
        CreateMap<FileAssociationExtendedResponse, FileAssociation>();
        CreateMap<FileTypeExtensionResponse, FileExtension>();
        CreateMap<ResourceFileResponse, ResourceFile>();
        CreateMap<FirewallRuleResponse, FirewallRule>();
        CreateMap<ApplicationFileDependencyResponse, ManifestFile>();
        CreateMap<PreRequisitesDefinitionResponse, ManifestPreRequisiteFile>();
    }
}
