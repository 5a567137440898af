/*
 * Contract for installing manifest prerequisite files. It returns pairs of file name and
 * PreRequisiteResult, and the registry holds it as a singleton.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;

namespace InTouch.Workflows.Services.PreRequisites.Installer
{
    public interface IPreRequisitesInstaller
    {
        Task<IReadOnlyCollection<(string filename, PreRequisiteResult result)>> Install(
            IEnumerable<ManifestPreRequisiteFile> preRequisites,
            CancellationToken cancellationToken);
    }
}
