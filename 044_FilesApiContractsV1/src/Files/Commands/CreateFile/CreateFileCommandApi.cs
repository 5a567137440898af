/*
 * Describes a file by its hash, extension, version, name, relative path and byte size, all as
 * plain settable properties.
 */
using System;

namespace Files.Api.Contracts.V1.Files.Commands.CreateFile
{
    public class CreateFileCommandApi
    {
        public string Hash { get; set; }

        public string Extension { get; set; }

        public string Version { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Because this is a long, sizes above int.MaxValue bytes fit; the value is 0 when unset.
        /// </summary>
        public long SizeInBytes { get; set; }

        public string RelativePath { get; set; }
    }
}
