/*
 * Storage folder path under the machine-wide application data directory; only combined here, never
 * created.
 */
using System;

namespace GarroDex.Server.ProbeManagement
{
    static class Constants
    {
        public static string StorageDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VELNONOR", "GarroDexUsb");
    }
}
