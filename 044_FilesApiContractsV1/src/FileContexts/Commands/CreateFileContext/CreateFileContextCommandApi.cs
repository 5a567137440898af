/*
 * Carries a settable Guid Id alongside a name; the Id is Guid.Empty if it is omitted.
 */
using System;

namespace Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext
{
    public class CreateFileContextCommandApi
    {
        public Guid Id { get; set; }
        
        public string Name { get; set; }
    }
}
