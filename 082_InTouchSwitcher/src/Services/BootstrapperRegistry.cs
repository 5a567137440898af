/*
 * Registers StageManager as transient for IStageManager and ProgramExecutor as one shared instance
 * for the container's lifetime.
 */
using StructureMap;

namespace InTouch.Switcher.Services;

public class BootstrapperRegistry : Registry
{
    public BootstrapperRegistry()
    {
        For<IStageManager>()
            .Use<StageManager>()
            .Transient();

        For<ProgramExecutor>()
            .Use<ProgramExecutor>()
            .Singleton();
    }
}
