/*
 * Shared route template for versioned API controllers, e.g. api/v2/Catalog.
 */
namespace InTouch.ApiControllers.API;

public class RouteConventions
{
    public const string Default = "api/v{version:apiVersion}/[controller]";
}
