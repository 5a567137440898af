/*
 * Supplies environment-variable placeholders for values of type REG_EXPAND_SZ, which Windows
 * expands when they are read. Each property wraps its own name in percent signs, so renaming a
 * property changes the variable it refers to.
 */
namespace InTouch.Bootstrap.Services.Win32Registry
{
    internal static class RegistryExpanders
    {
        public static string ProgramData => ExpanderFor(nameof(ProgramData));
        public static string ProgramFiles => ExpanderFor(nameof(ProgramFiles));
        public static string UserProfile => ExpanderFor(nameof(UserProfile));
        public static string AppData => ExpanderFor(nameof(AppData));
        public static string LocalAppData => ExpanderFor(nameof(LocalAppData));
        public static string Temp => ExpanderFor(nameof(Temp));
        public static string SystemDrive => ExpanderFor(nameof(SystemDrive));
        public static string SystemRoot => ExpanderFor(nameof(SystemRoot));

        private static string ExpanderFor(string expander)
        {
            return $"%{expander}%";
        }
    }
}
