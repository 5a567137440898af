/*
 * Holds one Guid Id, which is Guid.Empty unless set.
 */
using System;

namespace Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext
{
    public class CreateFileContextResponseApi
    {
        public Guid Id { get; set; }
    }
}
