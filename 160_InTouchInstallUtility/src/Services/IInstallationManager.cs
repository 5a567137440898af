/*
 * Declares the operations that install, update, repair or uninstall a named app. Each returns a
 * success flag together with an exit code. Every operation except FullUninstall is asynchronous;
 * FullUninstall is synchronous and takes no app.
 */
using InTouch.Client.Clients.AppVersions;
using InTouch.Client.Clients.Installation;
using InTouch.Configuration;
using InTouch.DTO.AppVersions;
using InTouch.DTO.AppVersions.Queries;
using InTouch.Logging;

namespace InTouch.InstallUtility.Services;

interface IInstallationManager
{
	Task<(bool Result, int ExitCode)> Install(string app, string channel, string version, bool nowait,
		string? cache, bool parseResultCheckLatest);

	Task<(bool Result, int ExitCode)> Update(string app, string channel, string version, bool nowait, string? cache);

	Task<(bool Result, int ExitCode)> Repair(string app, string channel, string version,
		bool nowait, string? cache, bool repairRelatedApps);

	Task<(bool Result, int ExitCode)> Uninstall(string app);

	(bool Result, int ExitCode) FullUninstall();
}
