/*
 * Reads and writes the service's stored settings over HTTP: update timeout, caching, automatic
 * updates, and three healing switches. Most toggles and checks build their request object with a
 * small factory lambda and pass it, together with a phrase describing the action, to one of two
 * shared helpers. The helpers send the command or query through the mediator and turn success into
 * 200 and any exception into a logged 500 whose message is built from that phrase. The timeout
 * read converts a TimeSpan to whole seconds, and the language change goes through a configurations
 * client instead of the mediator.
 */
using Velnonor.Logging;
using InTouch.Configurations.Client.Clients;
using InTouch.Logging;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Commands.Settings.AutoUpdates;
using InTouch.Sqlite.MediatR.Commands.Settings.Caching;
using InTouch.Sqlite.MediatR.Commands.Settings.HealRepository;
using InTouch.Sqlite.MediatR.Commands.Settings.PurgeInvalidFiles;
using InTouch.Sqlite.MediatR.Commands.Settings.PurgeOrphanFiles;
using InTouch.Sqlite.MediatR.Commands.Settings.UpdateTimeout;
using InTouch.Sqlite.MediatR.Queries;
using MediatR;
using System.Reactive.Linq;
using Microsoft.AspNetCore.Mvc;

namespace InTouch.ApiControllers.API.v1
{
    /// <summary>
    /// Handle requests related to the settings.
    /// </summary>
    [Route("api/v{version:apiVersion}/[controller]")]
    public class SettingsController : ControllerBase
    {
        /// <summary>
        /// Carries every settings command and query except the language change.
        /// </summary>
        private readonly IMediator _mediator;
        private readonly ILogger _logger;
        /// <summary>
        /// Used only by the language endpoint, which creates a fresh client from it on each call.
        /// </summary>
        private readonly IInTouchConfigurationsClientFactory _configurationsClientFactory;

        /// <summary>
        /// Constructs the SettingController.
        /// </summary>
        /// <param name="mediator">The MediatR client.</param>
        /// <param name="logger"> The logger used to log information about the overall running operation. </param>
        /// <param name="configurationsClientFactory">The configurations client factory.</param>
        public SettingsController(IMediator mediator, ILogger logger, IInTouchConfigurationsClientFactory configurationsClientFactory)
        {
            _mediator = mediator;
            _logger = logger;
            _configurationsClientFactory = configurationsClientFactory;
        }

        /// <summary>
        /// Sets the update timeout in seconds
        /// </summary>
        [HttpPut("updates/timeout/{secondsTimeout}")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> SetUpdatesTimeout(int secondsTimeout)
            => await UpdateSetting(() => new SetUpdateTimeoutCommand(TimeSpan.FromSeconds(secondsTimeout)), "set updates timeout");

        /// <summary>
        /// Gets the update timeout in seconds
        /// </summary>
        [HttpGet("updates/timeout")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetUpdatesTimeout()
        {
            // Written out by hand instead of through GetSetting because the TimeSpan result is
            // turned into seconds before returning.
            try
            {
                var timeout = await _mediator.Send(new UpdateTimeoutQuery());
                // Convert.ToInt32 on a double rounds to the nearest integer with ties to even,
                // e.g. 90.5 seconds gives 90 and 91.5 gives 92; a value beyond the int range
                // throws OverflowException, which the catch below turns into a 500.
                return Ok(Convert.ToInt32(timeout.TotalSeconds));
            }
            catch (Exception e)
            {
                _logger.LogControllerError("Unexpected error while getting update timeout", nameof(SettingsController), e);
                return new ObjectResult($"Could not retrieve updates timeout, please try again later.") { StatusCode = 500 };
            }
        }

        /// <summary>
        /// Enables use caching
        /// </summary>
        [HttpPut("caching/enable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> EnableUseCaching()
            => await UpdateSetting(() => new EnableUseCachingCommand(), "enabled use caching");

        /// <summary>
        /// Disables use caching
        /// </summary>
        [HttpPut("caching/disable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> DisableUseCaching()
            => await UpdateSetting(() => new DisableUseCachingCommand(), "disabled use caching");

        /// <summary>
        /// Checks if use caching is enabled
        /// </summary>
        [HttpGet("caching")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetUseCachingEnable()
            => await GetSetting(() => new UseCachingEnabledQuery(), "get if caching is enabled");

        /// <summary>
        /// Enables auto updates
        /// </summary>
        [HttpPut("updates/automatic/enable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> EnableUpdates()
            => await UpdateSetting(() => new EnableAutoUpdatesCommand(), "enabled auto updates");

        /// <summary>
        /// Disables auto updates
        /// </summary>
        [HttpPut("updates/automatic/disable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> DisableUpdates()
            => await UpdateSetting(() => new DisableAutoUpdatesCommand(), "disabled auto updates");

        /// <summary>
        /// Checks if updates are enabled
        /// </summary>
        [HttpGet("updates/automatic")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetUpdatesEnable()
            => await GetSetting(() => new UpdatesEnabledQuery(), "enable auto updates ");

        /// <summary>
        /// Enables repository healing
        /// </summary>
        [HttpPut("healing/repository/enable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> EnableRepositoryHealing()
            => await UpdateSetting(() => new EnableRepositoryHealingCommand(), "enabled repository healing");

        /// <summary>
        /// Disables repository healing
        /// </summary>
        [HttpPut("healing/repository/disable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> DisableRepositoryHealing()
            => await UpdateSetting(() => new DisableRepositoryHealingCommand(), "disabled repository healing");

        /// <summary>
        /// Checks if healing repository is enabled
        /// </summary>
        [HttpGet("healing/repository")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetHealingRepositoryEnabled()
            => await GetSetting(() => new HealingRepositoryEnabledQuery(), "enable healing repository files");

        /// <summary>
        /// Enables invalid files healing
        /// </summary>
        [HttpPut("healing/invalidFiles/enable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> EnableInvalidFilesHealing()
            => await UpdateSetting(() => new EnablePurgeInvalidFilesCommand(), "enabled invalid files healing");

        /// <summary>
        /// Disables invalid files healing
        /// </summary>
        [HttpPut("healing/invalidFiles/disable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> DisableInvalidFilesHealing()
            => await UpdateSetting(() => new DisablePurgeInvalidFilesCommand(), "disabled invalid files healing");

        /// <summary>
        /// Checks if invalid files healing is enabled
        /// </summary>
        [HttpGet("healing/invalidFiles")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetInvalidFilesHealingEnabled()
            => await GetSetting( () => new PurgeInvalidFilesEnabledQuery(), "enable purge invalid files");

        /// <summary>
        /// Enables orphan files healing
        /// </summary>
        [HttpPut("healing/orphanFiles/enable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> EnableOrphanFilesHealing()
            => await UpdateSetting(() => new EnablePurgeOrphanFilesCommand(), "enabled orphan files healing");

        /// <summary>
        /// Disables orphan files healing
        /// </summary>
        [HttpPut("healing/orphanFiles/disable")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> DisableOrphanFilesHealing()
            => await UpdateSetting(() => new DisablePurgeOrphanFilesCommand(), "disabled orphan files healing");

        /// <summary>
        /// Checks if orphan files healing is enabled
        /// </summary>
        [HttpGet("healing/orphanFiles")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetOrphanFilesHealingEnabled()
            => await GetSetting(() => new PurgeOrphanFilesEnabledQuery(), "enable purge orphan files");

        /// <summary>
        /// Updates the language setting.
        /// </summary>
        /// <param name="lcid">New language lcid</param>
        [HttpPut("language/{lcid}")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> UpdateGlobalLanguage(int lcid)
        {
            try
            {
                // The lcid is forwarded as given; no range or culture check is made here. A new
                // language client is generated on each call; awaiting the result is what writes it.
                await _configurationsClientFactory.GenerateLanguageClient().SetLanguage(lcid);
                // Success returns an empty 200; nothing is read back to confirm the new language.
                return Ok();
            }
            catch (Exception e)
            {
                // The exception goes only to the log; the caller gets a fixed 500 message.
                _logger.LogControllerError("Unexpected error while updating the global language setting by", nameof(SettingsController), e);
                return new ObjectResult("Could not update the global language setting, please try again later.") { StatusCode = 500 };
            }
        }

        /// <summary>
        /// Each caller passes a lambda rather than a command, so the command is built inside this
        /// try block and an exception thrown while constructing it is caught here as well. The
        /// timeout setter, for example, wraps its route value in TimeSpan.FromSeconds, so -5
        /// arrives as a negative TimeSpan; no range check is made on this path.
        /// </summary>
        private async Task<IActionResult> UpdateSetting(Func<ICommand> commandCreator, string actionDescription)
        {
            try
            {
                // The command's result is not used; finishing without an exception is what counts
                // as success.
                await _mediator.Send(commandCreator());
                return Ok();
            }
            catch (Exception e)
            {
                // The same phrase feeds both the log and the reply, e.g. "set updates timeout"
                // gives "Could not set updates timeout, please try again later." in the 500 body.
                _logger.LogControllerError($"Unexpected error while updating setting by {actionDescription}", nameof(SettingsController), e);
                return new ObjectResult($"Could not {actionDescription}, please try again later.") { StatusCode = 500 };
            }
        }

        /// <summary>
        /// T comes from the query's IQuery&lt;T&gt; type, so each check returns its setting's own
        /// type without a separate method per setting.
        /// </summary>
        private async Task<IActionResult> GetSetting<T>(Func<IQuery<T>> queryCreator, string actionDescription)
        {
            try
            {
                // The value from the handler goes into the 200 body unchanged.
                var setting = await _mediator.Send(queryCreator());
                return Ok(setting);
            }
            catch (Exception e)
            {
                // As with updates, the phrase is put into both the log line and the 500 body after
                // "Could not retrieve".
                _logger.LogControllerError($"Unexpected error while reading setting by {actionDescription}", nameof(SettingsController), e);
                return new ObjectResult($"Could not retrieve {actionDescription}, please try again later.") { StatusCode = 500 };
            }
        }
    }
}
