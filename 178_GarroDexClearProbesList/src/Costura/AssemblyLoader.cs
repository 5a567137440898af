/*
 * Unpacks libraries embedded as resources and makes them loadable at run time. Attach runs once:
 * it picks the native list for the process bitness, adds the shared compressed list, and under a
 * machine-wide named mutex writes each resource to a folder under the system temp path. Any file
 * already there is checked against its SHA-1 value and rewritten if it differs. Every entry ending
 * in .dll is then loaded with LoadLibrary. Last, ResolveAssembly is hooked to AssemblyResolve; it
 * serves requests from already loaded assemblies, then from the extracted files, and remembers
 * names it could not find.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Costura
{
    [ExcludeFromCodeCoverage]
    internal static class AssemblyLoader
    {
        /// <summary>
        /// Guards nullCache, because AssemblyResolve can be raised on several threads at once.
        /// </summary>
        static object nullCacheLock = new object();
        /// <summary>
        /// Names that ResolveAssembly failed to find; only the keys are used, and a listed name is
        /// answered with null at once.
        /// </summary>
        static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();
        /// <summary>
        /// Extraction folder set by Attach; ResolveAssembly reads it, so Attach must run before any
        /// resolve.
        /// </summary>
        static string tempBasePath;
        static List<string> preloadList = new List<string>();
        static List<string> preload32List = new List<string>();
        static List<string> preload64List = new List<string>();
        /// <summary>
        /// Maps each resource name to the uppercase hex SHA-1 its extracted file must have; every
        /// name in the three lists has an entry, so the lookup in InternalPreloadUnmanagedLibraries
        /// finds each one.
        /// </summary>
        static Dictionary<string, string> checksums = new Dictionary<string, string>();

        [DllImport("kernel32.dll", EntryPoint = "SetDllDirectory", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool SetDllDirectory(string lpPathName);

        [DllImport("kernel32.dll", EntryPoint = "SetErrorMode")]
        static extern uint SetErrorMode(uint uMode);

        [DllImport("kernel32", CharSet = CharSet.Unicode, EntryPoint = "LoadLibrary", SetLastError = true)]
        static extern IntPtr LoadLibrary(string dllToLoad);

        /// <summary>
        /// Turns a null culture into the empty string so neutral and culture-specific names compare
        /// as plain strings.
        /// </summary>
        static string CultureToString(System.Globalization.CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }

        /// <summary>
        /// Returns the first assembly in the current domain whose simple name and culture match the
        /// request, both case-insensitively; version and public key are not compared.
        /// </summary>
        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var loadedAssembly in loadedAssemblies)
            {
                var loadedAssemblyName = loadedAssembly.GetName();
                if (string.Equals(loadedAssemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (string.Equals(CultureToString(loadedAssemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                    {
                        return loadedAssembly;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a lower-case file name, prefixed with the culture when one is set: culture "fr"
        /// and name "Foo" give "fr.foo". It then tries root .dll, root .exe, bitness subfolder .dll
        /// and subfolder .exe, and returns null if none exists.
        /// </summary>
        static Assembly ReadFromDiskCache(string tempBasePath, AssemblyName requestedAssemblyName)
        {
            string assemblyShortName = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyShortName = string.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, assemblyShortName);
            }

            string bitness = IntPtr.Size == 8 ? "64" : "32";

            var path8 = Path.Combine(tempBasePath, assemblyShortName + ".dll");
            if (File.Exists(path8))
            {
                return Assembly.LoadFile(path8);
            }
            path8 = Path.ChangeExtension(path8, "exe");
            if (File.Exists(path8))
            {
                return Assembly.LoadFile(path8);
            }

            var path7 = Path.Combine(Path.Combine(tempBasePath, bitness), assemblyShortName + ".dll");
            if (File.Exists(path7))
            {
                return Assembly.LoadFile(path7);
            }
            path7 = Path.ChangeExtension(path7, "exe");
            if (File.Exists(path7))
            {
                return Assembly.LoadFile(path7);
            }

            return null;
        }

        /// <summary>
        /// Order matters: names that missed before are rejected before any search, then loaded
        /// assemblies are preferred over files on disk so the same assembly is not loaded twice.
        /// </summary>
        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            var requestedAssemblyName = new AssemblyName(e.Name);
            Assembly existingAssembly = ReadExistingAssembly(requestedAssemblyName);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var assembly = ReadFromDiskCache(tempBasePath, requestedAssemblyName);
            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    // Records the miss before the retargetable fallback, so a later request for
                    // this name returns null even if Assembly.Load succeeds now.
                    nullCache[e.Name] = true;
                }
                // Only retargetable names fall back to the default loader; other misses return
                // null.
                if ((requestedAssemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                {
                    assembly = Assembly.Load(requestedAssemblyName);
                }
            }
            return assembly;
        }

        /// <summary>
        /// Fills the checksum table and the three preload lists once, before Attach can use them.
        /// Keys are resource names with their "costura" prefixes and any ".compressed" suffix.
        /// </summary>
        static AssemblyLoader()
        {
            checksums.Add("costura64.garrodex.native.dll", "E22FE3A9FA96DD429A1A9DF78B6EFF1A600D502B");
            checksums.Add("costura32.garrodex.native.dll", "80E4BB7C7DB42F6FD63F27D45EF94BFF75099278");
            checksums.Add("costura.caliburn.micro.dll.compressed", "39C1BFF758D6974D90B4690B5911B4371ED91F19");
            checksums.Add("costura.caliburn.micro.platform.core.dll.compressed", "78BDFF6642D5C04ADB0E66461AEE0553660B1C80");
            checksums.Add("costura.caliburn.micro.platform.dll.compressed", "614CB142FE219A056EFF7D9DFD4FC79049B29B98");
            checksums.Add("costura.costura.dll.compressed", "E26A5C80D8C01A55D92DF4CC4F5701A795554388");
            checksums.Add("costura.garrodex.interfaces.dll.compressed", "9713D554E2FA81F04232B5537ADAA1DB7466279F");
            checksums.Add("costura.garrodex.net.dll.compressed", "4C899F55EC6B59AAF92C5933D696556D4F6CB121");
            checksums.Add("costura.serilog.dll.compressed", "91DD7E807FFCFDC9CB67F5A75D85DCF537475583");
            checksums.Add("costura.serilog.sinks.console.dll.compressed", "51666BCEC96F529B1A28B72DB54CC7FCDF68441D");
            checksums.Add("costura.serilog.sinks.file.dll.compressed", "F94B8D751FEFCD29D28875E291FD570E103D12D7");
            checksums.Add("costura.system.windows.interactivity.dll.compressed", "CE6C4C18CF638F980905B9CB6710EE1FA73BB397");

            preloadList.Add("costura.caliburn.micro.dll.compressed");
            preloadList.Add("costura.caliburn.micro.platform.core.dll.compressed");
            preloadList.Add("costura.caliburn.micro.platform.dll.compressed");
            preloadList.Add("costura.costura.dll.compressed");
            preloadList.Add("costura.garrodex.interfaces.dll.compressed");
            preloadList.Add("costura.garrodex.net.dll.compressed");
            preloadList.Add("costura.serilog.dll.compressed");
            preloadList.Add("costura.serilog.sinks.console.dll.compressed");
            preloadList.Add("costura.serilog.sinks.file.dll.compressed");
            preloadList.Add("costura.system.windows.interactivity.dll.compressed");
            preload32List.Add("costura32.garrodex.native.dll");
            preload64List.Add("costura64.garrodex.native.dll");
        }

        /// <summary>
        /// Creates the folder only if it is missing; Directory.CreateDirectory also makes any
        /// missing parents.
        /// </summary>
        static void CreateDirectory(string tempBasePath)
        {
            if (!Directory.Exists(tempBasePath))
            {
                Directory.CreateDirectory(tempBasePath);
            }
        }

        static string ResourceNameToPath(string lib)
        {
            string bitness = IntPtr.Size == 8 ? "64" : "32";
            var retValue = lib;
            // Prefix and suffix lengths are 10 for "costura64.", 8 for "costura." and 11 for
            // ".compressed". For example, "costura64.garrodex.native.dll" becomes
            // 64\garrodex.native.dll, and "costura.serilog.dll.compressed" becomes serilog.dll.
            if (lib.StartsWith("costura" + bitness + "."))
            {
                retValue = Path.Combine(bitness, lib.Substring(10));
            }
            else if (lib.StartsWith("costura."))
            {
                retValue = lib.Substring(8);
            }
            if (retValue.EndsWith(".compressed"))
            {
                retValue = retValue.Substring(0, retValue.Length - 11);
            }
            return retValue;
        }

        /// <summary>
        /// Hashes the file with SHA-1 and writes each byte as two uppercase hex digits, so the
        /// 20-byte hash becomes 40 characters in the same form as the table values. The share flags
        /// let other processes keep writing or deleting the file while it is read.
        /// </summary>
        static string CalculateChecksum(string filename)
        {
            using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
            using (BufferedStream bufferedStream = new BufferedStream(fileStream))
            using (System.Security.Cryptography.SHA1CryptoServiceProvider sha = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                var checksum = sha.ComputeHash(bufferedStream);
                StringBuilder result = new StringBuilder(checksum.Length * 2);
                foreach (byte currentByte in checksum)
                {
                    result.AppendFormat("{0:X2}", currentByte);
                }
                return result.ToString();
            }
        }

        /// <summary>
        /// Copies in 81920-byte chunks until Read returns 0, writing only the count actually read
        /// each time.
        /// </summary>
        static void CopyTo(Stream source, Stream destination)
        {
            byte[] buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Resources ending in ".compressed" are inflated with DeflateStream into a MemoryStream
        /// rewound to 0, so the returned stream stays readable after the resource stream is
        /// disposed. Other resources are returned as the raw resource stream. The caller disposes
        /// the result.
        /// </summary>
        static Stream LoadStream(string fullName)
        {
            Assembly a = Assembly.GetExecutingAssembly();
            if (fullName.EndsWith(".compressed"))
            {
                using (var gzipStream = a.GetManifestResourceStream(fullName))
                using (var deflatedStream = new DeflateStream(gzipStream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(deflatedStream, memStream);
                    memStream.Position = 0;
                    return memStream;
                }
            }
            return a.GetManifestResourceStream(fullName);
        }

        /// <summary>
        /// Expects the caller to hold the mutex and the bitness subfolder to exist. A file whose
        /// hash differs from the table is deleted so the next check writes a fresh copy; a file
        /// with the right hash is kept as is.
        /// </summary>
        static void InternalPreloadUnmanagedLibraries(string tempBasePath, IList<string> libs, Dictionary<string, string> checksums)
        {
            foreach (string s in libs)
            {
                string path = ResourceNameToPath(s);
                var dllPath = Path.Combine(tempBasePath, path);
                if (File.Exists(dllPath) && CalculateChecksum(dllPath) != checksums[s])
                {
                    File.Delete(dllPath);
                }
                if (!File.Exists(dllPath))
                {
                    using (var input = LoadStream(s))
                    using (var output = File.OpenWrite(dllPath))
                    {
                        CopyTo(input, output);
                    }
                }
            }

            // Puts the extraction folder on the DLL search path so dependencies of these native
            // libraries are found there.
            SetDllDirectory(tempBasePath);
            // 0x8003 combines the Windows flags that stop critical-error, fault and file-open
            // message boxes while loading; the previous mode is restored after the loop.
            uint mode = SetErrorMode(0x8003);
            foreach (string s in libs)
            {
                string path = ResourceNameToPath(s);
                if (path.EndsWith(".dll"))
                {
                    // The returned handle is not kept and failures are not checked; a library that
                    // does not load is left for the runtime to report later.
                    LoadLibrary(Path.Combine(tempBasePath, path));
                }
            }
            SetErrorMode(mode);
        }

        /// <summary>
        /// Serializes extraction across processes with a Global mutex named from the hash, so two
        /// instances never write the same files at once.
        /// </summary>
        static void PreloadUnmanagedLibraries(string hash, string tempBasePath, IList<string> libs, Dictionary<string, string> checksums)
        {
            var mutexId = string.Format("Global\\Costura{0}", hash);
            using (var m = new Mutex(false, mutexId))
            {
                // Grants everyone full control of the mutex so processes under other accounts can
                // open and wait on it.
                var allowEveryoneRule = new System.Security.AccessControl.MutexAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), System.Security.AccessControl.MutexRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
                var securitySettings = new System.Security.AccessControl.MutexSecurity();
                securitySettings.AddAccessRule(allowEveryoneRule);
                m.SetAccessControl(securitySettings);

                var hasHandle = false;
                try
                {
                    try
                    {
                        // Waits up to 60 seconds and throws TimeoutException if ownership is not
                        // gained.
                        hasHandle = m.WaitOne(60000, false);
                        if (hasHandle == false)
                            throw new TimeoutException("Timeout waiting for exclusive access");
                    }
                    catch (AbandonedMutexException)
                    {
                        // An abandoned mutex still passes ownership to this thread, so the
                        // previous holder's crash does not block extraction.
                        hasHandle = true;
                    }

                    string bitness = IntPtr.Size == 8 ? "64" : "32";
                    CreateDirectory(Path.Combine(tempBasePath, bitness));
                    
                    InternalPreloadUnmanagedLibraries(tempBasePath, libs, checksums);
                }
                finally
                {
                    // Releases only when ownership was gained, because ReleaseMutex throws for a
                    // thread that does not own the mutex.
                    if (hasHandle)
                        m.ReleaseMutex();
                }
            }
        }

        static int isAttached;
        public static void Attach()
        {
            // Interlocked.Exchange lets only the first caller through; later or concurrent calls
            // return at once.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            string assemblyName = "8904B0E2CFF92CBDFA863FA06892BD12";
            tempBasePath = Path.Combine(
                Path.Combine(Path.GetTempPath(), "Costura"),
                assemblyName);

            // Copies the bitness list into a new list, so adding the shared entries does not
            // change the static lists.
            List<string> other = IntPtr.Size == 8 ? preload64List : preload32List;
            List<string> list = new List<string>(other);
            list.AddRange(preloadList);
            PreloadUnmanagedLibraries(assemblyName, tempBasePath, list, checksums);

            // Registered after extraction, so the files ResolveAssembly looks for are already on
            // disk.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}
