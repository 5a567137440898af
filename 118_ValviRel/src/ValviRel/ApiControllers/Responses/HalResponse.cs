/*
 * Response shape that pairs an entity with links, each carrying an href, a relation and an HTTP
 * method.
 */
using System.Collections.Generic;

namespace InTouch.ApiControllers.Responses;

public class HalResponse<T>
{
    public T Entity { get; set; }
    public IEnumerable<Link> Links { get; set; }
}

public sealed class Link
{
    public string Href { get; set; }
    public string Rel { get; set; }
    public string Method { get; set; }
}
