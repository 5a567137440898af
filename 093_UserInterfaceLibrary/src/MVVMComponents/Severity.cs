/*
 * Two severity levels: warning and error.
 */
namespace UserInterfaceLibrary.MVVMComponents
{
    public enum Severity { WARNING, ERROR }
}
