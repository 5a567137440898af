/*
 * Decides whether an app's manifest is covered by the available licenses. The handler reads the
 * latest license snapshot from the flow and reports when no license information exists yet;
 * otherwise it looks for a matching entry.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using MediatR;
using InTouch.MediatR.Definitions;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Concurrency;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using InTouch.Workflows.Flow.Licenses.Streams;
using Flow.Reactive;

namespace InTouch.Workflows.MediatR.Queries
{ 
    public class ValidateAppInstallLicenseQuery : IQuery<LicenseValidation>
    {
        public Manifest AppManifest { get; }

        public ValidateAppInstallLicenseQuery(Manifest appManifest)
        {
            AppManifest = appManifest;
        }
    }

    public class ValidateAppInstallLicenseQueryHandler : IQueryHandler<ValidateAppInstallLicenseQuery, LicenseValidation>
    {
        private readonly IFlow _flow;

        public ValidateAppInstallLicenseQueryHandler(IFlow flow)
        {
            _flow = flow;
        }

        public async Task<LicenseValidation> Handle(ValidateAppInstallLicenseQuery request, CancellationToken cancellationToken)
        {
            // Take(1) reduces the stream to a single snapshot, and ToTask lets the cancellation
            // token abort the wait for it.
            var availableLicenses = await _flow
                .Query<GEMALTOLicenses>()
                .ObserveOn(Scheduler.Default)
                .Take(1)
                .ToTask(cancellationToken);

            // An empty snapshot is reported as not yet loaded rather than as having no licenses.
            if (availableLicenses.GetAllKeys().Count == 0)
                return LicenseValidation.LicenseInformationNotLoaded;

            // Only updated keys that the manifest lists are searched. An entry matches when its
            // type is Valid, or when it is Perpetual and its product version equals the
            // manifest's.
            return availableLicenses
                .UpdatedKeys
                .Where(flavor=>request.AppManifest.Licenses.Contains(flavor))
                .SelectMany(flavor=>availableLicenses.GetData(flavor).Where(productVersion=> (productVersion.SalesforceProductVersion == request.AppManifest.SalesForceProductVersion && productVersion.Type == DTO.LicenseStatus.Perpetual)  ||  productVersion.Type == DTO.LicenseStatus.Valid))
                .Any() ? LicenseValidation.Valid : LicenseValidation.Invalid;
        }
    }
}
