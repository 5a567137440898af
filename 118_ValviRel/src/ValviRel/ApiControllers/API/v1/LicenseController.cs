/*
 * Exposes two HTTP endpoints over an injected flow: a PUT that sends a refresh command and a GET
 * that reads the refresh status from a license query.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Flow.Reactive;
using InTouch.DTO;
using InTouch.Workflows.Flow.Library.Commands;
using InTouch.Workflows.Flow.Licenses.Streams;
using Microsoft.AspNetCore.Mvc;

namespace InTouch.ApiControllers.API.v1
{
    [Obsolete("Use RefreshInTouch Controller instead")]
    [Route("api/v{version:apiVersion}/[controller]")]
    public class LicenseController : ControllerBase
    {
        private readonly IFlow _flow;
        
        [HttpPut("refresh")]
        public async Task<IActionResult> RefreshCatalogLicenses()
        {
            // The 200 response waits until the Send observable completes, and an error from it is
            // thrown from this await.
            await _flow
                .Send(new RefreshInTouchCommand())
                .ToTask();

            return new OkResult();
        }

        [HttpGet("status")]
        public async Task<IActionResult> GetLicenseRefreshStatus()
        {
            // Take(1) lets ToTask finish after the first status, even if the query stream keeps
            // emitting.
            var status = await _flow
                .Query<GEMALTOLicenses>()
                .Select(gemalto => gemalto.Status)
                .Take(1)
                .ToTask();

            return new OkObjectResult(status);
        }

        public LicenseController(IFlow flow)
        {
            _flow = flow;
        }
    }
}
