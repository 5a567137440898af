/*
 * Lets a client start a system heal and ask whether one is running, passing both requests on to a
 * shared healing manager. Starting a heal maps each launch status the manager returns to its own
 * HTTP status code and message. The running check reads the manager's flag inside a try block and
 * answers 500 if that read throws. Both paths build their error results as ObjectResult with an
 * explicit status code.
 */
using System.Net;
using Velnonor.Logging;
using InTouch.Logging;
using InTouch.Workflows.Services.OperationManager;
using Microsoft.AspNetCore.Mvc;

namespace InTouch.ApiControllers.API.v1
{
    /// <summary>
    /// Handle requests related to heal operations.
    /// </summary>
    [Route("api/v{version:apiVersion}/[controller]")]
    public class HealingController : ControllerBase
    {
        /// <summary>
        /// Owns whether a heal can start and whether one is running; this controller only reads
        /// from and forwards to it.
        /// </summary>
        private readonly IHealingManager _healingManager;
        private readonly ILogger _logger;

        /// <summary>
        /// Constructs the HealingController.
        /// </summary>
        /// <param name="healingManager">The healing manager to handle API queries.</param>
        /// <param name="logger"> The logger used to log information about the overall running operation. </param>
        public HealingController(IHealingManager healingManager, ILogger logger)
        {
            _healingManager = healingManager;
            _logger = logger;
        }

        /// <summary>
        /// Launches a system heal operation.
        /// </summary>
        [HttpPost("system")]
        [ProducesResponseType(typeof(string), (int) HttpStatusCode.Accepted)]
        [ProducesResponseType(typeof(string), (int) HttpStatusCode.Forbidden)]
        [ProducesResponseType(typeof(string), (int) HttpStatusCode.Conflict)]
        [ProducesResponseType(typeof(string), (int) HttpStatusCode.InternalServerError)]
        public async Task<IActionResult> HealSystem()
        {
            // Nothing here catches exceptions, so an exception from the launch leaves the action
            // instead of becoming a 500 built here.
            var launchStatus = await _healingManager.LaunchSystemHealing(true);
            // Each of the four known statuses gets its own code: 202 for launched, 403 for blocked
            // by another operation, 409 for already running and 500 for not launched. Any other
            // value throws ArgumentOutOfRangeException.
            return launchStatus switch
            {
                SystemHealingStatus.HealLaunched => BuildResponse(HttpStatusCode.Accepted),
                SystemHealingStatus.InterruptedByOperation => BuildResponse(HttpStatusCode.Forbidden, "Cannot proceed with heal there are other operations running at the moment."),
                SystemHealingStatus.HealAlreadyRunning => BuildResponse(HttpStatusCode.Conflict, "Heal is already running."),
                SystemHealingStatus.NotLaunched => BuildResponse(HttpStatusCode.InternalServerError, "Unexpected error occurred, could not launch the system healing operation."),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// Checks if healing is currently running.
        /// </summary>
        [HttpGet("system/running")]
        [ProducesResponseType(typeof(string), (int) HttpStatusCode.OK)]
        [ProducesResponseType(typeof(string), (int) HttpStatusCode.InternalServerError)]
        public IActionResult HealSystemIsRunning()
        {
            try
            {
                // The read sits inside the try block so that an exception from the manager's
                // property becomes the 500 below.
                var isHealRunning = _healingManager.IsHealRunning;
                return Ok(isHealRunning);
            }
            catch (Exception e)
            {
                _logger.LogControllerError("Unexpected error while checking if heal was running", nameof(HealingController), e);
                return new ObjectResult("Could not check if system healing was running, please try again later.") { StatusCode = 500 };
            }
        }

        /// <summary>
        /// With content left at its default of null, the 202 for a launched heal has no body; the
        /// enum value is cast to int for StatusCode.
        /// </summary>
        private static ObjectResult BuildResponse(HttpStatusCode statusCode, object content = default)
        {
            return new ObjectResult (content) { StatusCode = (int) statusCode};
        }
    }
}
