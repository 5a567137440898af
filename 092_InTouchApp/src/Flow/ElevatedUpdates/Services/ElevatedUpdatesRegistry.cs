/*
 * StructureMap registry binding ISetupService to SetupService as transient, so each resolution
 * builds a new instance and reruns the config read.
 */
using StructureMap;

namespace InTouch.App.Flow.ElevatedUpdates.Services;

public class ElevatedUpdatesRegistry : Registry
{
	public ElevatedUpdatesRegistry()
	{
		For<ISetupService>().Use<SetupService>().Transient();
	}
}
