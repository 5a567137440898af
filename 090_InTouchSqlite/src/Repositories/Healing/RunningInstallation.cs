/*
 * A RunningOp that also carries an installation status, fixed at construction. The alias selects
 * the InTouch.Domain status type.
 */
using InTouch.Domain;
using InTouch.DTO;
using InstallationStatus = InTouch.Domain.InstallationStatus;

namespace InTouch.Sqlite.Repositories.Healing
{
    public class RunningInstallation : RunningOp
    {
        public RunningInstallation(string app, string version, string channel, InstallationStatus status, OperationContext context)
            : base(app, version, channel, context)
        {
            Status = status;
        }

        public InstallationStatus Status { get; }
    }
}
