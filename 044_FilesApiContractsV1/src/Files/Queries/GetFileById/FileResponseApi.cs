/*
 * Full file record with Id, hash, file context Id, name, size, relative path, extension and
 * version. When unset, the Guids are Guid.Empty, the strings are null and SizeInBytes is 0.
 */
using System;

namespace Files.Api.Contracts.V1.Files.Queries.GetFileById
{
    public class FileResponseApi
    {
        public Guid Id { get; set; }

        public string Hash { get; set; }

        public Guid FileContextId { get; set; }

        public string Name { get; set; }

        public long SizeInBytes { get; set; }

        public string RelativePath { get; set; }

        public string Extension { get; set; }

        public string Version { get; set; }
    }
}
