/*
 * Carries a list of hash strings that starts empty, so it is not null unless null is assigned;
 * nothing here removes duplicates.
 */
using System.Collections.Generic;

namespace Files.Api.Contracts.V1.Files.Queries.GetFileByContextAndHash
{
    public class GetFilesByContextAndHashesQueryApi
    {
        public IList<string> Hashes { get; set; } = new List<string>();
    }
}
