using System.Reactive.Linq;
using Flow.Reactive;
using InTouch.Workflows.Flow.Library.Commands;
using Microsoft.AspNetCore.Mvc;

namespace InTouch.ApiControllers.API.v1
{
    /// <summary>
    /// Handle requests for refreshing InTouch machine state and Cache
    /// </summary>
    [Route("api/v{version:apiVersion}/[controller]")]
    public class RefreshInTouchController(IFlow flow) : ControllerBase
    {
        /// <summary>
        ///  Refreshes the local and remote InTouch machine state and synchronizes Applications State
        /// </summary>
        [HttpPost("sync")]
        public async Task<IActionResult> SyncRefreshInTouchStatus()
        {
            // The command is awaited, so 200 is returned only once the flow has accepted it; a
            // failure in Send propagates as an unhandled error.
            await flow.Send(new SyncRefreshInTouchStatusCommand());
            return Ok();
        }

        /// <summary>
        ///  Refreshes the local and remote InTouch machine state and synchronizes Applications State 
        /// </summary>
        [HttpPost("refresh")]
        public async Task<IActionResult> RefreshInTouch()
        {
            // Unlike the sync endpoint, this sends RefreshInTouchCommand. Both respond 200 with no
            // body after the send completes.
            await flow.Send(new RefreshInTouchCommand());
            return Ok();
        }
    }
}
