/*
 * Extension methods on RegistryKey that open or create nested subkeys from path segments, write
 * plain and expandable string values, and empty or remove keys. All opens request read-write
 * access to the subtree.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace InTouch.Bootstrap.Services.Win32Registry
{
    internal static class RegistryExtensions
    {
        /// <summary>
        /// The segments are joined with backslashes. The method returns null when the key does not
        /// exist.
        /// </summary>
        public static RegistryKey Open(this RegistryKey source, params string[] subKeys)
        {
            return source.OpenSubKey(Path.Combine(subKeys), RegistryKeyPermissionCheck.ReadWriteSubTree);
        }

        /// <summary>
        /// Tries to open the key first and creates it only when missing. The created key is
        /// writable, just like the opened one.
        /// </summary>
        public static RegistryKey Ensure(this RegistryKey source, params string[] subKeys)
        {
            return source.OpenSubKey(Path.Combine(subKeys), RegistryKeyPermissionCheck.ReadWriteSubTree) ??
                   source.CreateSubKey(Path.Combine(subKeys), RegistryKeyPermissionCheck.ReadWriteSubTree);
        }

        public static void Write(this RegistryKey source, string key, string value)
        {
            source.SetValue(key, value, RegistryValueKind.String);
        }

        /// <summary>
        /// An empty value name writes the key's default (unnamed) value.
        /// </summary>
        public static void WriteDefault(this RegistryKey source, string value) => Write(source, string.Empty, value);

        /// <summary>
        /// Stores the joined path in quotes, with the quotes included in the data. For example, the
        /// expander %ProgramFiles% and the value App\run.exe give "%ProgramFiles%\App\run.exe".
        /// </summary>
        public static void WriteExpanded(this RegistryKey source, string key, string expander, string value)
        {
            var path = Path.Combine(expander, value);
            source.SetValue(key, $"\"{path}\"", RegistryValueKind.ExpandString);
        }

        public static void WriteExpandedDefault(this RegistryKey source, string expander, string value) =>
            WriteExpanded(source, string.Empty, expander, value);

        /// <summary>
        /// Collects all child names before deleting anything, so the deletions do not change the
        /// lists being enumerated. Subkeys come first because Subkey is declared before Value in
        /// the enum. Afterwards the key itself remains, but it is empty.
        /// </summary>
        public static void Purge(this RegistryKey source)
        {
            ((Enum.GetValues(typeof(RegistryChild)) as RegistryChild[]) ??
                    Array.Empty<RegistryChild>())
                .SelectMany(child => child == RegistryChild.Value
                    ? source.GetValueNames().Select(value => (child, value))
                    : source.GetSubKeyNames().Select(subKey => (child, subKey)))
                .ToList()
                .ForEach(delete =>
                {
                    var (child, name) = delete;
                    switch (child)
                    {
                        case RegistryChild.Value:
                            new Action(() => source.DeleteValue(name))();
                            break;
                        case RegistryChild.Subkey:
                            new Action(() =>
                            {
                                source.Delete(name);
                            })();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                });
        }

        public static void Delete(this RegistryKey source, string subKey)
        {
            // DeleteSubKeyTree removes the subkey and everything below it, and with false it does
            // not throw if the subkey is missing. DeleteSubKey then finds nothing and does not
            // throw either.
            source.DeleteSubKeyTree(subKey, false);
            source.DeleteSubKey(subKey, false);
        }

        private enum RegistryChild
        {
            Subkey,
            Value
        }
    }
}
