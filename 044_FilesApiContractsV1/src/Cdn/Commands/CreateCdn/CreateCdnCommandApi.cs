/*
 * Mutable data holder for a name and a URL, both plain strings that stay null until set.
 */
namespace Files.Api.Contracts.V1.Cdn.Commands.CreateCdn
{
    public class CreateCdnCommandApi
    {
        public string Name { get; set; }

        public string Url { get; set; }
    }
}
