/*
 * Maps an ExecutorType to a concrete executor. The single-argument overload uses Basic, and any
 * value other than OutputRedirecting yields BasicProcessExecutor. Both methods are virtual, so
 * they can be overridden.
 */
using VELNONOR.Utils;

namespace VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors
{
    public class WrappingExecutorFactory : IExecuteProcessFactory
    {
        public virtual IExecuteProcess GetExecutorFor(ProcessConfiguration configuration)
        {
            return GetExecutorFor(configuration, ExecutorType.Basic);
        }

        public virtual IExecuteProcess GetExecutorFor(ProcessConfiguration configuration, ExecutorType execType)
        {
            // A new executor is created on every call, after the configuration passes the null
            // guard.
            ArgumentGuard.ArgumentNotNull(configuration, nameof(configuration));

            return execType == ExecutorType.OutputRedirecting
                ? new OutputRedirectingProcessExecutor(configuration)
                : (IExecuteProcess)new BasicProcessExecutor(configuration);
        }
    }
}
