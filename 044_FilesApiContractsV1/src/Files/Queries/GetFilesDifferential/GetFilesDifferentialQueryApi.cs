/*
 * Wraps a list of file Guids that starts empty rather than null; the list itself allows duplicate
 * entries.
 */
using System;
using System.Collections.Generic;

namespace Files.Api.Contracts.V1.Files.Queries.GetFilesDifferential
{
    public class GetFilesDifferentialQueryApi
    {
        public List<Guid> FilesId { get; set; } = new List<Guid>();
    }
}
