/*
 * Creates process executors from a configuration, optionally for a chosen ExecutorType.
 */
namespace VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors
{
    public interface IExecuteProcessFactory
    {
        IExecuteProcess GetExecutorFor(ProcessConfiguration configuration);

        IExecuteProcess GetExecutorFor(ProcessConfiguration configuration, ExecutorType execType);
    }
}
