/*
 * Serves two parameterless GET endpoints, store and library, under the shared versioned route.
 * Each awaits the first value the injected IFlow yields for CatalogRequest or LibraryUpdates and
 * returns that value's Catalog in a 200 OK result.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Velnonor.Logging;
using Flow.Reactive;
using InTouch.DTO;
using Microsoft.AspNetCore.Mvc;

namespace InTouch.ApiControllers.API.v2;

[Route(RouteConventions.Default)]
public class CatalogController : ControllerBase
{
    private readonly IFlow _flow;
    private readonly ILogger _logger;

    public CatalogController(IFlow flow, ILogger logger)
    {
        _flow = flow;
        _logger = logger;
    }

    [HttpGet]
    [Route("store")]
    public async Task<IActionResult> GetStoreCatalog()
    {
        // Take(1) ends the sequence after one value so ToTask can complete; the request waits
        // until the flow emits, and an empty sequence faults the task.
        var request = await _flow.Query<CatalogRequest>()
            .Select(request => request)
            .Take(1)
            .ToTask();
        return new OkObjectResult(request.Catalog);
    }

    [HttpGet]
    [Route("library")]
    public async Task<IActionResult> GetLibraryCatalog()
    {
        var request = await _flow.Query<LibraryUpdates>()
            .Select(request => request)
            .Take(1)
            .ToTask();
        return new OkObjectResult(request.Catalog);
    }
}
