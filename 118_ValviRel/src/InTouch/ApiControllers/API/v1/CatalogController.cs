/*
 * Exposes read-only catalog data over HTTP: the state snapshot, the set of staged applications,
 * and the staged version or channel of one application. Each action builds one query object, sends
 * it through the mediator and turns the handler's answer into a 200, or a 404 when a
 * per-application lookup comes back empty. Route values made only of whitespace are turned away
 * with 400 before any query is sent. Any exception thrown while sending is logged with the
 * controller name and answered with a 500 that carries a fixed message, so no exception detail
 * reaches the caller.
 */
using Velnonor.Logging;
using InTouch.ApiControllers.Responses;
using InTouch.Logging;
using InTouch.Sqlite.MediatR.Queries;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace InTouch.ApiControllers.API.v1
{
    /// <summary>
    /// Handle requests related to the application catalog.
    /// </summary>
    [Route("api/v{version:apiVersion}/[controller]")]
    public class CatalogController : ControllerBase
    {
        /// <summary>
        /// Shared by every action; each request sends exactly one query through it and keeps no
        /// state of its own between calls.
        /// </summary>
        private readonly IMediator _mediatR;
        private readonly ILogger _logger;

        /// <summary>
        /// Constructs the CatalogController.
        /// </summary>
        /// <param name="mediatR">The MediatR client to launch application commands.</param>
        /// <param name="logger"> The logger used to log information about the overall running operation. </param>
        public CatalogController(IMediator mediatR, ILogger logger)
        {
            _mediatR = mediatR;
            _logger = logger;
        }

        /// <summary>
        /// Returns this cloud's snapshot.
        /// </summary>
        [HttpGet("snapshot")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetStateSnapshot()
        {
            try
            {
                // The handler's result is passed to Ok unchanged, so its shape on the wire is
                // whatever SnapshotQuery's handler returns.
                var snapshot = await _mediatR.Send(new SnapshotQuery());
                return Ok(snapshot);
            }
            catch (Exception e)
            {
                // The exception goes only to the log; the response body is a fixed string, so
                // callers cannot see the cause.
                _logger.LogControllerError("Unexpected error while retrieving snapshot", nameof(CatalogController), e);
                return new ObjectResult("Could not retrieve snapshot, please contact support.") { StatusCode = 500 };
            }
        }

        /// <summary>
        /// Returns the staged version of an application.
        /// </summary>
        [HttpGet("{application}/version")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetApplicationVersion([FromRoute] string application)
        {
            // Runs before the try block, so an empty or space-only route segment never reaches the
            // mediator.
            if (string.IsNullOrWhiteSpace(application))
            {
                _logger.LogControllerError($"Unexpected error while retrieving staged version for {application}", nameof(CatalogController));
                // The 400 body is a RequestGenericResponse<int> built from -1 and default, not a
                // message string.
                return BadRequest(new RequestGenericResponse<int>(-1, default));
            }
            try
            {
                var query = new AppStagedVersionQuery {App = application};
                var version = await _mediatR.Send(query);
                // A null or empty result from the handler becomes a 404 with no body, so a 200
                // always carries a non-empty version string.
                return string.IsNullOrEmpty(version) ? NotFound() : Ok(version);
            }
            catch (Exception e)
            {
                _logger.LogControllerError($"Unexpected error while retrieving staged version for {application}", nameof(CatalogController), e);
                return new ObjectResult($"Could not retrieve staged version for {application}, please contact support.")
                {
                    StatusCode = 500
                };
            }
        }

        /// <summary>
        /// Returns the catalog's staged applications.
        /// </summary>
        [HttpGet("staged")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetStagedApplications()
        {
            try
            {
                var query = new StagedAppsListQuery();
                var stagedApps = await _mediatR.Send(query);
                // The handler can return several entries for one application; projecting to App
                // and calling Distinct leaves each name once, e.g. entries for A, A and B give [A,
                // B]. Select and Distinct are deferred, so the projection runs when the response
                // is written, outside this try block.
                return Ok(stagedApps.Select(stagedApp => stagedApp.App).Distinct());
            }
            catch (Exception e)
            {
                _logger.LogControllerError("Unexpected error while retrieving staged applications", nameof(CatalogController), e);
                return new ObjectResult("Could not retrieve snapshot, please contact support.") { StatusCode = 500 };
            }
        }

        /// <summary>
        /// Returns the staged channel of an application.
        /// </summary>
        [HttpGet("{application}/channel")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetApplicationChannel([FromRoute] string application)
        {
            // Same guard as the version lookup: whitespace-only names get a 400 before any query
            // is built.
            if (string.IsNullOrWhiteSpace(application))
            {
                _logger.LogControllerError($"Unexpected error while retrieving staged version for {application}", nameof(CatalogController));
                return BadRequest(new RequestGenericResponse<int>(-1, default));
            }
            try
            {
                var query = new AppStagedChannelQuery { App = application };
                var version = await _mediatR.Send(query);
                // As with the version lookup, a null or empty channel maps to 404 and anything
                // else to 200 with the string.
                return string.IsNullOrEmpty(version) ? NotFound() : Ok(version);
            }
            catch (Exception e)
            {
                _logger.LogControllerError($"Unexpected error while retrieving staged version for {application}", nameof(CatalogController), e);
                return new ObjectResult($"Could not retrieve staged version for {application}, please contact support.")
                {
                    StatusCode = 500
                };
            }
        }
    }
}
