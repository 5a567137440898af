/*
 * Answers recovery questions from the local SQLite store through Entity Framework Core: which
 * installs and stages are still running, whether a prerequisite-driven install may resume, which
 * installs await a restart, which repository files exist, which submitted files are missing, and
 * the root entry of running operations. Each public method opens its own unit of work from the
 * base class and disposes it before returning. Every result is materialized with ToList before
 * that happens. The last reboot time from the system details service splits prerequisite installs
 * into those from before and after the reboot. Operation log rows that share a Guid belong to one
 * operation, and the earliest row of a Guid is reported as that operation's start.
 */
using System.Linq.Expressions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.Sqlite.Context;
using InTouch.Sqlite.Extensions;
using InTouch.Sqlite.Services;
using Microsoft.EntityFrameworkCore;

namespace InTouch.Sqlite.Repositories.Healing;

/// <summary>
/// Work with healing.
/// </summary>
/// <inheritdoc cref="BaseContextRepository"/>
/// <inheritdoc cref="IHealingRepository"/>
internal class HealingRepository : BaseContextRepository, IHealingRepository
{
    /// <summary>
    /// Supplies the last reboot time that the restart-related queries compare against installation
    /// dates.
    /// </summary>
    private readonly ISystemDetails _systemDetailsManager;

    /// <summary>
    /// Installing versions are loaded with ToList first, because each one then runs its own
    /// operation log query on the same context. Channel and operation type come from
    /// GetDetailsFromOperationLogs, which throws if no matching log exists.
    /// </summary>
    public IReadOnlyCollection<RunningInstallation> GetRunningInstallations()
    {
        using var context = UnitOfWork;

        return context.InstalledVersions.WhereIsInstalling()
            .ToList()
            .Select(installation =>
            {
                var (channel, operationType) = GetDetailsFromOperationLogs(
                    context,
                    installation.Application.Name,
                    installation.Version);

                return new RunningInstallation(
                    installation.Application.Name,
                    installation.Version,
                    channel,
                    installation.Status,
                    operationType.ConvertToOperationContext());
            })
            .ToList();
    }

    /// <summary>
    /// Follows the same pattern as GetRunningInstallations, except that the channel comes from the
    /// staging record itself and only the operation type is read from the logs.
    /// </summary>
    public IReadOnlyCollection<RunningStage> GetRunningStages()
    {
        using var context = UnitOfWork;

        return context.StagingRecords.WhereIsStaging()
            .ToList()
            .Select(record =>
            {
                var (_, operationType) = GetDetailsFromOperationLogs(
                    context,
                    record.Application.Name,
                    record.InstalledVersion.Version);

                return new RunningStage(
                    record.Application.Name,
                    record.InstalledVersion.Version,
                    record.Channel.Name,
                    record.Status,
                    operationType.ConvertToOperationContext());
            })
            .ToList();
    }

    /// <summary>
    /// Returns false when this app and version, in pending-restart or repair mode for the given
    /// operation type, has an Installed prerequisite log and an installation date later than the
    /// last reboot. For example, with a reboot at 10:00 and an install recorded at 11:00, Any is
    /// true and the result is false. The result is true when nothing matches, including when the
    /// install is unknown.
    /// </summary>
    public bool CanResumeFromPreRequisiteInstallation(string app, string version, OperationType context)
    {
        var lastSystemRebootDate = _systemDetailsManager.LastReboot();

        using var unitOfWork = UnitOfWork;

        return !unitOfWork.InstalledVersions
            .Where(installation => installation.Application.Name == app && installation.Version == version)
            .WhereIsPendingRestartOrOnRepairMode(context)
            .Join(unitOfWork.PreRequisiteLogs,
                installation => installation.Id,
                preRequisiteLog => preRequisiteLog.InstalledVersionId,
                (installation, preRequisiteLog) => new {installation, preRequisiteLog})
            .Where(t =>
                t.preRequisiteLog.Result == PreRequisiteResult.Installed &&
                t.installation.Date > lastSystemRebootDate)
            .Select(t => t.installation)
            .Any();
    }

    /// <summary>
    /// Mirrors the resume check: an installation pending restart counts only if it has an Installed
    /// prerequisite and was recorded before the last reboot. Distinct collapses the duplicates that
    /// the join produces when one installation has several prerequisite logs.
    /// </summary>
    public IEnumerable<PendingRestartApp> GetPendingRestartInstallations()
    {
        var lastSystemRebootDateTicks = _systemDetailsManager.LastReboot();

        using var context = UnitOfWork;

        var installationsPendingRestart = context.InstalledVersions
            .Include(i => i.Application)
            .WhereIsPendingRestart()
            .Join(context.PreRequisiteLogs,
                installation => installation.Id,
                preRequisiteLog => preRequisiteLog.InstalledVersionId,
                (installation, preRequisiteLog) => new {installation, preRequisiteLog})
            .Where(t => t.preRequisiteLog.Result == PreRequisiteResult.Installed)
            .Where(t => t.installation.Date < lastSystemRebootDateTicks)
            .Select(t => t.installation)
            .Distinct()
            .ToList();

        // The early return skips the per-installation log queries when nothing qualifies.
        if (!installationsPendingRestart.Any())
        {
            return new List<PendingRestartApp>();
        }

        // For each installation, the latest Install or Upgrade log is found, and installations
        // without one are dropped. Every log sharing that log's Guid is joined back, and the
        // earliest entry per Guid is kept, so the app, channel, type and cache are those from the
        // start of the operation. Because the outer sequence is an in-memory list, this join runs
        // as LINQ to objects over the OperationsLogs set.
        return installationsPendingRestart
            .Select(installation => new
            {
                installation,
                lastInstallationLog = context.OperationsLogs
                    .Where(il => il.App.Equals(installation.Application.Name)
                                 && il.Version == installation.Version
                                 && (il.Type == OperationType.Install || il.Type == OperationType.Upgrade))
                    .OrderByDescending(il => il.Date)
                    .FirstOrDefault()
            })
            .Where(b => b.lastInstallationLog != null)
            .Join(context.OperationsLogs,
                b => b.lastInstallationLog.Guid,
                log => log.Guid,
                (b, log) => new {b, log})
            .GroupBy(b => b.log.Guid, b => b.log)
            .Select(logGroupedByOperation => logGroupedByOperation.OrderBy(l => l.Date).First())
            .Select(operation => new PendingRestartApp(
                operation.App,
                operation.Channel,
                operation.Version,
                operation.Type.ConvertToOperationContext(),
                operation.Cache,
                true)) // Always true because we are querying installations pending restart
            .ToList();
    }

    /// <summary>
    /// Collects distinct hash and size pairs for stored files that are referenced by a prerequisite
    /// link or a file link. Union removes overlap between the two sets, and files with neither kind
    /// of link are left out.
    /// </summary>
    public IReadOnlyCollection<ManifestFile> GetLegacyRepositoryFiles()
    {
        using var context = UnitOfWork;

        var prerequisitesFiles = context.Files.Join(
                context.PreRequisiteLinks,
                file => file.Hash,
                preRequisiteFile => preRequisiteFile.Hash,
                (file, preRequisiteFile) => new ManifestFile
                {
                    FileHash = file.Hash,
                    FileSize = file.Size
                })
            .Distinct();

        var files = context.Files.Join(
                context.FileLinks,
                file => file.Hash,
                fileLink => fileLink.Hash,
                (file, fileLink) => new ManifestFile
                {
                    FileHash = file.Hash,
                    FileSize = file.Size
                })
            .Distinct();

        return prerequisitesFiles.Union(files).ToList();
    }

    /// <summary>
    /// Matches V2 files to font links on the composite hash and context key, so only files with at
    /// least one font link are returned, each one once.
    /// </summary>
    public IReadOnlyCollection<InTouch.Domain.FileV2> GetRepositoryFiles()
    {
        using var context = UnitOfWork;

        var files = context.FilesV2.Join(context.FontLinksV2,
                    file => new {file.Hash, file.ContextId},
                    fontFile => new {Hash = fontFile.FileHash, ContextId = fontFile.FileContextId},
                    (file, fontFile) => file)
                .Distinct();

        return files.ToList();
    }

    /// <summary>
    /// Single throws unless exactly one installed record exists for this app and version. The
    /// result is the input files that are absent from that version's file links under
    /// FileToValidateEqualityComparer. For example, if the input is {a, b} and the links hold {a},
    /// the result is {b}.
    /// </summary>
    public List<FileToValidate> CheckInvalidFilesForApp(string app, string version, IEnumerable<FileToValidate> filesToValidate)
    {
        using var context = UnitOfWork;

        var installedVersionId = context.InstalledVersions
            .Where(installation => installation.Application.Name == app)
            .Where(installation => installation.Version == version)
            .Select(installation => installation.Id)
            .Single();

        var filesInstalled = context.FileLinks.Where(link => link.InstalledVersionId == installedVersionId)
            .Select(fileLink => new FileToValidate(fileLink.Name, fileLink.DestinationPath)).ToList();

        return filesToValidate.ToList()
            .Except(filesInstalled, new FileToValidateEqualityComparer())
            .ToList();
    }

    /// <summary>
    /// The input is an in-memory sequence, so this GroupJoin runs client-side over the Files set.
    /// It keeps each input whose DecodedName matches no stored Hash.
    /// </summary>
    public List<FileToValidate> CheckInvalidLegacyFilesInRepository(IEnumerable<FileToValidate> filesToValidate)
    {
        using var context = UnitOfWork;

        return filesToValidate.GroupJoin(
                context.Files,
                fileToValidate => fileToValidate.DecodedName,
                fileInRepository => fileInRepository.Hash,
                (fileToValidate, filesJoinResult) => new
                {
                    fileToValidate, filesJoinResult
                })
            .Where(b => !b.filesJoinResult.Any())
            .Select(b => b.fileToValidate).ToList();
    }

    /// <summary>
    /// Does the same as the legacy check, but against the V2 file set.
    /// </summary>
    public List<FileToValidate> CheckInvalidFilesInRepository(
        IEnumerable<FileToValidate> filesToValidate)
    {
        using var context = UnitOfWork;

        return filesToValidate.GroupJoin(
                context.FilesV2,
                fileToValidate => fileToValidate.DecodedName,
                fileInRepository => fileInRepository.Hash,
                (fileToValidate, filesJoinResult) => new
                {
                    fileToValidate, filesJoinResult
                })
            .Where(b => !b.filesJoinResult.Any())
            .Select(b => b.fileToValidate).ToList();
    }

    /// <summary>
    /// Maps each running operation to the Guid of its latest matching log, then returns the
    /// earliest log of each such Guid as a RunningOp. Inputs that resolve to the same Guid produce
    /// a single result.
    /// </summary>
    public IReadOnlyCollection<RunningOp> GetRootOperations(IEnumerable<RunningOp> operations)
    {
        using var context = UnitOfWork;

        var operationsContextToValidateAsRootOperation = operations.ToList()
            .Select(o => new
            {
                o.App,
                o.Channel,
                o.Version,
                Context = o.Context.ConvertToOperationType()
            }).ToList();

        // Runs one query per input element, matching the type by its integer value. Inputs with no
        // log yield null and are filtered out. This sequence is deferred and is only evaluated
        // inside the following Contains.
        var operationsGuid =
            operationsContextToValidateAsRootOperation.Select(oc => context.OperationsLogs
                    .Where(o => oc.App == o.App && oc.Channel == o.Channel &&
                                oc.Version == o.Version && (int) oc.Context == (int) o.Type)
                    .OrderByDescending(o => o.Date)
                    .Select(o => o.Guid)
                    .FirstOrDefault())
                .Where(o => o != null);

        return context.OperationsLogs
            .Where(og => operationsGuid.Contains(og.Guid))
            .GroupBy(o => o.Guid, (key, g) => g.OrderBy(e => e.Date).First())
            .Select(o => new RunningOp(o.App, o.Version, o.Channel, o.Type.ConvertToOperationContext()))
            .ToList();
    }

    /// <summary>
    /// Picks the channel and type of the newest log for the application. Uninstall and Repair logs
    /// are skipped, and Understand logs match regardless of version. First throws if no log
    /// qualifies.
    /// </summary>
    private static (string Channel, OperationType Type) GetDetailsFromOperationLogs(
        IDbContext context,
        string application,
        string version)
    {
        var details = context.OperationsLogs.Where(operation => operation.App == application &&
                                                         operation.Type != OperationType.Uninstall &&
                                                         operation.Type != OperationType.Repair &&
                                                         (operation.Version == version ||
                                                          operation.Type == OperationType.Understand))
            .OrderByDescending(operation => operation.Date)
            .Select(operation => new
            {
                operation.Channel,
                operation.Type
            })
            .First();

        return (details.Channel, details.Type);
    }

    /// <summary>
    /// Passes the factory to the base class, which builds the unit of work that every query opens.
    /// </summary>
    public HealingRepository(IContextFactory factory,
        ISystemDetails systemDetailsManager) : base(factory)
    {
        _systemDetailsManager = systemDetailsManager;
    }
}
