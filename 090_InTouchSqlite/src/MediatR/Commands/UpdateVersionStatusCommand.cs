/*
 * Changes the stored installation status of the application version that a manifest describes. The
 * command pairs the manifest with the new InstallationStatus. The handler passes both straight to
 * the application repository's UpdateInstalledVersionStatus and awaits it. No event is published
 * and no exception is caught at this level, so repository failures reach the caller unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using MediatR;

namespace InTouch.Sqlite.MediatR.Commands;

public class UpdateVersionStatusCommand(Manifest manifest, InstallationStatus newStatus) : ICommand
{
    public Manifest Manifest { get; } = manifest;
    public InstallationStatus NewStatus { get; } = newStatus;
}

public class UpdateVersionStatusCommandHandler(IApplicationRepository applicationRepository, ILogger logger) :
    TestableAsyncRequestHandler<UpdateVersionStatusCommand>
{
    private readonly IApplicationRepository _applicationRepository = applicationRepository;
    private readonly ILogger _logger = logger;

    protected override async Task Handle(UpdateVersionStatusCommand notification,
        CancellationToken cancellationToken)
    {
        await _applicationRepository.UpdateInstalledVersionStatus(notification.Manifest, notification.NewStatus);
    }
}
