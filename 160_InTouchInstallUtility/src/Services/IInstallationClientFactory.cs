using InTouch.Client.Clients.Installation;
using InTouch.Logging;

namespace InTouch.InstallUtility.Services;

/// <summary>
/// Factory for IInstallationClient
/// </summary>
public interface IInstallationClientFactory
{
	///<summary>
	/// See <see cref="IInstallationClient"/> description.
	///</summary>
	IInstallationClient NewInstance();
}
