/*
 * Records, through the application repository, that an application version is related to the
 * applications listed in its manifest. The command only carries the manifest. The handler reduces
 * each related entry to a name and full-version pair and passes that list to RelateApps, along
 * with the manifest's own name and version.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using MediatR;

namespace InTouch.Sqlite.MediatR.Commands;

public class RelateAppsCommand(Manifest manifest) : ICommand
{
    internal Manifest Manifest { get; } = manifest;
}

public class RelateAppsCommandHandler(IApplicationRepository applicationRepository) :
    TestableAsyncRequestHandler<RelateAppsCommand>
{
    private readonly IApplicationRepository _applicationRepository = applicationRepository;

    protected override async Task Handle(RelateAppsCommand payload, CancellationToken cancellationToken)
    {
        var name = payload.Manifest.Name;
        var version = payload.Manifest.FullVersionName;
        var relatedApps = payload.Manifest.RelatedApps.Select(related => (related.Name, related.FullVersionName()))
            .ToList();

        // With no related apps there is nothing to record, so the method returns without calling
        // the repository.
        if (!relatedApps.Any())
        {
            return;
        }

        await _applicationRepository.RelateApps(name, version, relatedApps);
    }
}
