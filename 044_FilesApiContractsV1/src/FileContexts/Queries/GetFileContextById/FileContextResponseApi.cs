/*
 * Pairs an Id with a name; the Id defaults to Guid.Empty and the name to null.
 */
using System;

namespace Files.Api.Contracts.V1.FileContexts.Queries.GetFileContextById
{
    public class FileContextResponseApi
    {
        public Guid Id { get; set; }
        
        public string Name { get; set; }
    }
}
