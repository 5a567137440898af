/*
 * Chooses which executor WrappingExecutorFactory creates.
 */
namespace VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors
{
    public enum ExecutorType
    {
        Basic,
        OutputRedirecting
    }
}
