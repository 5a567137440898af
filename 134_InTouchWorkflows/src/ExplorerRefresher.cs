/*
 * Tells the Windows shell through SHChangeNotify that file associations have changed, so Explorer
 * reloads them.
 */
using System.Runtime.InteropServices;

namespace InTouch.Workflows;

internal static partial class ExplorerRefresher
{
    private const int SHCNE_ASSOCCHANGED = 0x08000000;
    private const int SHCNF_IDLIST = 0x0000;
    private const int SHCNF_FLUSH = 0x1000;
    private const int SHCNF_FLUSHNOWAIT = 0x3000;

    [LibraryImport("Shell32.dll", EntryPoint = "SHChangeNotify")]
    private static partial int SHChangeNotify(int eventId, int flags, nint item1, nint item2);

        internal static int Refresh()
    {
        // SHCNE_ASSOCCHANGED takes no items, so both pointers are zero. FLUSHNOWAIT returns as
        // soon as delivery starts.
        return SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_FLUSHNOWAIT, 0, 0);
    }
}
