/*
 * Two storage location kinds: Files (value 0, marked Obsolete) and FilesV2 (value 1).
 */
using System;

namespace InTouch.Domain
{
    public enum StorageLocationType
    {
        [Obsolete("Legacy file system, using old download system")]
        Files,
        FilesV2
    }
}
