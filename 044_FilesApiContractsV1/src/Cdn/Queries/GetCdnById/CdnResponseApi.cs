/*
 * Carries an Id, a name and a URL; when unset, the Id is Guid.Empty and both strings are null.
 */
using System;

namespace Files.Api.Contracts.V1.Cdn.Queries.GetCdnById
{
    public class CdnResponseApi
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }
    }
}
