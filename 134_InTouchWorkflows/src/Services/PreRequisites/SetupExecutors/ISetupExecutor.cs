/*
 * Contract for a prerequisite setup executor, which reports its SetupType and runs one manifest
 * prerequisite file to produce a PreRequisiteResult.
 */
using System.Threading.Tasks;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.Workflows.Services.PreRequisites.Installer;

namespace InTouch.Workflows.Services.PreRequisites.SetupExecutors
{
    public interface ISetupExecutor
    {
        SetupType Type { get; }

        Task<PreRequisiteResult> Execute(ManifestPreRequisiteFile prerequisite);
    }
}
