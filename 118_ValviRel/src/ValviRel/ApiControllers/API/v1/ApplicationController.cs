// ReSharper disable RouteTemplates.RouteParameterConstraintNotResolved

using System.Net;
using InTouch.ApiControllers.Domain;
using InTouch.ApiControllers.Responses;
using InTouch.DTO;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.MediatR.Queries;
using InTouch.Workflows.Services.OperationManager;
using Microsoft.AspNetCore.Mvc;
using RepairCommand = InTouch.Workflows.MediatR.Commands.Repair.Command;
using UninstallCommand = InTouch.Workflows.MediatR.Commands.Uninstall.Command;
// ReSharper disable UnusedType.Global
// ReSharper disable UnusedMember.Global
namespace InTouch.ApiControllers.API.v1;

/// <summary>
/// Контроллер для взаимодействия с менеджером приложений
/// </summary>
[Route("api/v{version:apiVersion}/[controller]")]
public class ApplicationController : ControllerBase
{
    /// <summary>
    /// Starts and cancels the background operations. Every accepting branch hands its command here
    /// and builds its links from the descriptor that comes back. CancelOperation looks operations
    /// up here by the string id.
    /// </summary>
    private readonly IManageRunningOperations _operationsManager;
    /// <summary>
    /// Sends the validation queries. Each endpoint asks it for a verdict first, and only an
    /// accepting verdict lets a command reach the operations manager.
    /// </summary>
    private readonly global::MediatR.IMediator _mediator;

    /// <summary>
    /// Both services are supplied by dependency injection. The controller holds no other state, so
    /// every request works only through these two collaborators.
    /// </summary>
    public ApplicationController(IManageRunningOperations operationsManager, global::MediatR.IMediator mediator)
    {
        _operationsManager = operationsManager;
        _mediator = mediator;
    }

    /// <summary>
    /// Запрос на установку приложения
    /// </summary>
    /// <param name="app">Имя инсталлируемого приложения</param>
    /// <param name="appVersion">Указывается требуемая устанавливаемая версия или значение по умолчанию - 0.0.0 - Latest</param>
    /// <param name="channel">Указывается требуемый канал обновлений или Stable</param>
    /// <param name="cache">Указывается расположение кэша обновлений для загрузки и установки приложения</param>
    /// <param name="checkLatestRelated">Проверять ПО наиболее актуальных версий или другую версию требуемого ПО</param>
    /// <returns>HTTP-ответ 202 с идентификатором операции установки или соответствующий HTTP-ответ об отказе</returns>
    [HttpPost("install/{app}", Name = nameof(RequestInstallation))]
    [ProducesResponseType(typeof(string), 200)]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 403)]
    public async Task<IActionResult> RequestInstallation(
        string app, 
        [FromQuery] string appVersion = "", 
        [FromQuery] string channel = InstallationChannel.Stable, 
        [FromQuery] string cache = "", 
        [FromQuery] bool checkLatestRelated = true)
    {
        // Install and update both validate with OperationContext.Install, so the two
        // endpoints give the same verdict for the same arguments. They differ only in the context
        // passed to the command and in the status-code enum used in the reply. The "related" list
        // returned here, not the raw request, becomes the payload of the command.
        var (result, related) = await _mediator.Send(
            new ValidateAppInstallQuery(
                app, appVersion, channel, 
                OperationContext.Install, cache, checkLatestRelated));
            
        // Each verdict maps to exactly one reply. 400 covers missing, malformed or unknown input,
        // and 403 covers refusals about what is already installed or allowed. Only the two
        // accepting verdicts start an operation; a verdict with no case reaches default and
        // throws.
        switch (result)
        {
            // No operation is started for this verdict. The reply is a 200 carrying the code that
            // asks for confirmation of related applications, so a client has to read 200 as "not
            // started yet" and 202 as "started".
            case ValidateInstallResult.CheckLatestRequired:
                return BuildResponse(HttpStatusCode.OK, 
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.RelatedApplicationsInstallConfirmationRequired));
            // Validation reports the missing name, and the controller only translates it into a
            // 400 with the matching code.
            case ValidateInstallResult.ApplicationNameWasNotProvider:
                return BadRequest(
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.ApplicationNameWasNotProvidedInQuery));
            case ValidateInstallResult.BadVersionMask:
                return BadRequest(
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.VersionMaskWasProvidedIncorrect));
            case ValidateInstallResult.ApplicationHadBeenNotFound:
                return BadRequest(
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.UninstallingAppNotRegisteredInSystemOrApiCalled));
            // A manager run already in progress is a 400 on this route. The refusals below go
            // through BuildResponse because they need a 403 with a body.
            case ValidateInstallResult.ApplicationManagerAlreadyIsRunning:
                return BadRequest(
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.ApplicationsManagerIsAlreadyRunningInSystem));
          
            case ValidateInstallResult.ApplicationIsUpToDate:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.InstallingApplicationIsUpdToDate));
            case ValidateInstallResult.IsNotUpdatableVersion:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.InstallingApplicationVersionIsDifferent));
            case ValidateInstallResult.RelatedApplicationsAlreadyInstalledWithBadVersions:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.RelatedApplicationIsInstalledWithAnotherVersion));
            // The validator produced no applications to act on, and the request is refused with
            // 403 rather than starting an empty operation.
            case ValidateInstallResult.ApplicationsListEmpty:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.InstallingApplicationsListEmpty));
            case ValidateInstallResult.InstallationIsNotAllowed:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestInstallStatusCodes>(RequestInstallStatusCodes.InstallationIsNotAllowed));
            // Both accepting verdicts fall through to the same InstallCommand in the Install
            // context. The difference between a fresh install and an update-only run is carried by
            // the related list, not by this code.
            case ValidateInstallResult.CanInstall:
            case ValidateInstallResult.RequiresUpdateOnly:
                // A new random id is created for each accepted request. It becomes the Payload.Id
                // that the reply returns and that the cancel route later looks up.
                var operationId = Guid.NewGuid();

                // A fresh token source is not linked here to the request's abort token. It travels
                // inside the command, so the operations manager can signal cancellation later by
                // operation id.
                var src = new CancellationTokenSource();
                // The related list from validation is passed instead of app, appVersion and
                // channel. Cache and checkLatestRelated go in straight from the query string.
                var installCommand = new InstallCommand(
                    related, OperationContext.Install, operationId,
                    cache, src, checkLatestRelated);

                // The returned descriptor wraps the command. The links below read the manifest
                // from descriptor.Command.Payload, so they reflect the name, version and channel
                // the running command holds rather than the strings the client sent.
                var descriptor = await _operationsManager.RunOperation(installCommand);

                // With an empty location, AcceptedResult sends 202 without a Location header. The
                // addresses reach the client only through the HAL links in the body.
                var uri = "";
                // Entity carries the operation id as a string plus the accepted code. The id is
                // read from installCommand, while the links read descriptor.Command.
                var response = new HalResponse<RequestAcceptedResponse<RequestInstallStatusCodes>>
                {
                    Entity = new RequestAcceptedResponse<RequestInstallStatusCodes>(
                        installCommand.Payload.Id.ToString(),
                        RequestInstallStatusCodes.ApplicationsInstallAccepted),
                    Links = new Link[]
                    {
                        new()
                        {
                            // Url.Link builds an absolute URL from the named route. App fills the
                            // route segment, and appVersion and channel are not in the template,
                            // so they are appended as query-string values. The api version comes
                            // from the current request's ambient route values. If no route can be
                            // generated, Href is null.
                            Rel = "self",
                            Method = "POST",
                            Href = Url.Link(
                                nameof(RequestInstallation),
                                new
                                {
                                    app = descriptor.Command.Payload.Manifest.Name,
                                    appVersion = descriptor.Command.Payload.Manifest.FullVersionName,
                                    channel = descriptor.Command.Payload.Manifest.Channel
                                })
                        },
                        new()
                        {
                            Rel = "cancel",
                            Method = "PUT",
                            Href = Url.Link(
                                nameof(CancelOperation),
                                new
                                {
                                    operationId = descriptor.Command.Payload.Id
                                })
                        }
                    }
                };

                // Returns 202 with the HAL body once the operation has been handed to the manager.
                // Progress and outcome are not reported by this reply.
                return new AcceptedResult(uri, response);
            default:
                // A verdict without a case throws out of the action, leaving the response to the
                // framework's error handling rather than to a status code chosen here.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Запрос на обновление приложения
    /// </summary>
    /// <param name="app">Имя обновляемого приложения</param>
    /// <param name="appVersion">Указывается требуемая устанавливаемая версия или значение по умолчанию - 0.0.0 - Latest</param>
    /// <param name="channel">Указывается требуемый канал обновлений или Stable</param>
    /// <param name="cache">Указывается расположение кэша обновлений для загрузки и установки приложения</param>
    /// <param name="checkLatestRelated">Проверять ПО наиболее актуальных версий или другую версию требуемого ПО</param>
    /// <returns>HTTP-ответ 202 при принятии запроса на обновление приложения или 400/403 при отказе по бизнес-логическим причинам</returns>
    [HttpPost("update/{app}", Name = nameof(RequestUpdate))]
    [ProducesResponseType(typeof(string), 200)]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 403)]
    public async Task<IActionResult> RequestUpdate(
        string app,
        [FromQuery] string appVersion = "",
        [FromQuery] string channel = "stable",
        [FromQuery] string cache = "",
        [FromQuery] bool checkLatestRelated = true)
    {
        // The update path also validates with Install. Only the command below is marked
        // Update.
        var (result, related) = await _mediator.Send(
            new ValidateAppInstallQuery(
                app, appVersion, channel,
                OperationContext.Install, cache, checkLatestRelated));
            
        // Same verdict-to-status mapping as the install route, but the body uses
        // RequestUpdateStatusCodes. Clients of this route therefore see update-named codes for
        // identical verdicts.
        switch (result)
        {
            // As on the install route, this 200 means nothing was started and confirmation about
            // related applications is required.
            case ValidateInstallResult.CheckLatestRequired:
                return BuildResponse(HttpStatusCode.OK, 
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.RelatedApplicationsUpdateConfirmationRequired));
            case ValidateInstallResult.ApplicationNameWasNotProvider:
                return BadRequest(
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.ApplicationNameWasNotProvidedInQuery));
            case ValidateInstallResult.BadVersionMask:
                return BadRequest(
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.VersionMaskWasProvidedIncorrect));
            // An unknown application is a 400, the same as on the install route.
            case ValidateInstallResult.ApplicationHadBeenNotFound:
                return BadRequest(
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.UpdatingAppNotRegisteredInSystemOrApiCalled));
            case ValidateInstallResult.ApplicationManagerAlreadyIsRunning:
                return BadRequest(
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.ApplicationsManagerIsAlreadyRunningInSystem));
              
            // An application already at the target version is refused with 403, not treated as a
            // successful no-op.
            case ValidateInstallResult.ApplicationIsUpToDate:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.TargetApplicationIsUpdToDate));
            case ValidateInstallResult.IsNotUpdatableVersion:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.TargetApplicationVersionIsDifferent));
            case ValidateInstallResult.RelatedApplicationsAlreadyInstalledWithBadVersions:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.RelatedApplicationIsInstalledWithAnotherVersion));
            case ValidateInstallResult.ApplicationsListEmpty:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.TargetApplicationsListEmpty));
            case ValidateInstallResult.InstallationIsNotAllowed:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestUpdateStatusCodes>(RequestUpdateStatusCodes.UpdateIsNotAllowed));
            case ValidateInstallResult.CanInstall:
            // As with install, both accepting verdicts start the same command. Here the context is
            // Update.
            case ValidateInstallResult.RequiresUpdateOnly:
                // Each accepted update gets its own id, which the cancel link and the Entity both
                // expose.
                var operationId = Guid.NewGuid();

                // The token source goes into the command for later cancellation through the
                // operations manager, as on the install route.
                var src = new CancellationTokenSource();
                // Same arguments as the install route except OperationContext.Update. This context
                // is the only marker of an update that reaches the operation.
                var installCommand = new InstallCommand(
                    related, OperationContext.Update, operationId,
                    cache, src, checkLatestRelated);

                // As on the install route, the links are built from the manifest carried by the
                // returned descriptor's command.
                var descriptor = await _operationsManager.RunOperation(installCommand);

                // Empty location, so no Location header is sent; the client follows the self and
                // cancel links instead.
                var uri = "";
                var response = new HalResponse<RequestAcceptedResponse<RequestUpdateStatusCodes>>
                {
                    Entity = new RequestAcceptedResponse<RequestUpdateStatusCodes>(
                        installCommand.Payload.Id.ToString(),
                        RequestUpdateStatusCodes.ApplicationsUpdateAccepted),
                    Links = new Link[]
                    {
                        new()
                        {
                            // The self link points back at the update route, not the install
                            // route, with the resolved name, version and channel as query values.
                            Rel = "self",
                            Method = "POST",
                            Href = Url.Link(
                                nameof(RequestUpdate),
                                new
                                {
                                    app = descriptor.Command.Payload.Manifest.Name,
                                    appVersion = descriptor.Command.Payload.Manifest.FullVersionName,
                                    channel = descriptor.Command.Payload.Manifest.Channel
                                })
                        },
                        new()
                        {
                            Rel = "cancel",
                            Method = "PUT",
                            Href = Url.Link(
                                nameof(CancelOperation),
                                new
                                {
                                    operationId = descriptor.Command.Payload.Id
                                })
                        }
                    }
                };

                // 202 Accepted with the update code ApplicationsUpdateAccepted and the two links.
                return new AcceptedResult(uri, response);
            default:
                // An unmapped verdict throws and leaves the action, as on the install route.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Отменить выполняемую операцию (установки, обновления, ремонта)
    /// </summary>
    [HttpPut("cancel/{operationId}", Name = nameof(CancelOperation))]
    [ProducesResponseType(404)]
    public IActionResult CancelOperation(string operationId)
    {
        // Link building also sits inside the try. A failure while generating URLs or reading the
        // descriptor is therefore reported as 500 with the Error code, not as an unhandled
        // exception.
        try
        {
            // The operationId is passed to the manager as the raw route string. Only a
            // KeyNotFoundException raised here or later in the try becomes a 404.
            var operation = _operationsManager.CancelOperation(operationId);
            
            // Empty location, so the 202 carries no Location header.
            var uri = "";
            var response = new HalResponse<RequestGenericResponse<RequestCancelOperationStatusCode>>
            {
                Entity = new RequestGenericResponse<RequestCancelOperationStatusCode>(
                    RequestCancelOperationStatusCode.Accepted),
                Links = new Link[]
                {
                    new()
                    {
                        // The self link repeats this cancel address. restartInstall always targets
                        // the install route with the cancelled operation's manifest name, version
                        // and channel, whatever kind of operation was cancelled.
                        Rel = "self",
                        Method = "PUT",
                        Href = Url.Link(
                            nameof(CancelOperation),
                            new
                            {
                                operationId = operation.Command.Payload.Id
                            })
                    },
                    new()
                    {
                        Rel = "restartInstall",
                        Method = "POST",
                        Href = Url.Link(
                            nameof(RequestInstallation),
                            new
                            {
                                app = operation.Command.Payload.Manifest.Name,
                                appVersion = operation.Command.Payload.Manifest.FullVersionName,
                                channel = operation.Command.Payload.Manifest.Channel
                            })
                    }
                }
            };
                
            // 202 Accepted with the Accepted code. The reply is built only after CancelOperation
            // returned without throwing.
            return new AcceptedResult(uri, response);            
        }
        catch (KeyNotFoundException)
        {
            // An id the manager does not know yields 404 with OperationNotFound.
            return BuildResponse(HttpStatusCode.NotFound, 
                new RequestGenericResponse<RequestCancelOperationStatusCode>(
                    RequestCancelOperationStatusCode.OperationNotFound));
        }
        catch (Exception)
        {
            // Any other failure, including one while building links, is turned into 500 with the
            // Error code, so this action does not let exceptions escape.
            return BuildResponse(HttpStatusCode.InternalServerError, 
                new RequestGenericResponse<RequestCancelOperationStatusCode>(
                    RequestCancelOperationStatusCode.Error));
        }
    }
    
    /// <summary>
    /// Запрос на удаление приложения
    /// </summary>
    [HttpPost("uninstall/{app}", Name = nameof(RequestUninstall))]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 403)]
    public async Task<IActionResult> RequestUninstall(string app)
    {
        // Validation takes only the name. The related list is used only in the reply for
        // RelatedApplicationsAlreadyInstalledWithBadVersions.
        var (result, related) = await _mediator.Send(new ValidateUninstallQuery(app));
        
        // A verdict not listed here throws in default.
        switch (result)
        {
            case ValidateUninstallResult.ApplicationNameWasNotProvider:
                return BadRequest(
                    new RequestGenericResponse<RequestUninstallStatusCodes>(RequestUninstallStatusCodes.ApplicationNameWasNotProvidedInQuery));
            case ValidateUninstallResult.BadVersionMask:
                return BadRequest(
                    new RequestGenericResponse<RequestUninstallStatusCodes>(RequestUninstallStatusCodes.VersionMaskWasProvidedIncorrect));
            // An unknown application and an application with no installed version both produce the
            // same 400 code.
            case ValidateUninstallResult.ApplicationHadBeenNotFound:
            case ValidateUninstallResult.NoVersionInstalled:
                return BadRequest(
                    new RequestGenericResponse<RequestUninstallStatusCodes>(RequestUninstallStatusCodes.UninstallingAppNotRegisteredInSystemOrApiCalled));
                
            // A running manager and a running application are both refused with 403 and share one
            // status code in the body.
            case ValidateUninstallResult.ApplicationManagerAlreadyIsRunning:
            case ValidateUninstallResult.AppIsRunning:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestUninstallStatusCodes>(RequestUninstallStatusCodes.RelatedApplicationIsInstalledWithAnotherVersion));
            case ValidateUninstallResult.IsNotUpdatableVersion:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestUninstallStatusCodes>(RequestUninstallStatusCodes.UninstallingApplicationVersionIsDifferent));
            // This is the only refusal that returns the related list to the client, inside the
            // generic response, next to its code.
            case ValidateUninstallResult.RelatedApplicationsAlreadyInstalledWithBadVersions:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestUninstallStatusCodes>(RequestUninstallStatusCodes.UninstallingApplicationWithRelatedOnly, related));
            // On this route CanInstall is the single accepting verdict.
            case ValidateUninstallResult.CanInstall:
                var operationId = Guid.NewGuid();
                var src = new CancellationTokenSource();
                
                // The command gets the app name straight from the route, not a validated list, and
                // an empty string as its second argument.
                var cmd = new UninstallCommand(app, "", operationId, src);

                // The descriptor is used only for the self link's application name.
                var descriptor = await _operationsManager.RunOperation(cmd);

                var uri = "";
                var response = new HalResponse<RequestAcceptedResponse<RequestUninstallStatusCodes>>
                {
                    Entity = new RequestAcceptedResponse<RequestUninstallStatusCodes>(
                        cmd.Payload.Id.ToString(),
                        RequestUninstallStatusCodes.ApplicationUninstallAccepted),
                    Links = new Link[]
                    {
                        new()
                        {
                            // Only a self link is offered. Unlike install, update and repair, this
                            // reply gives no cancel link, although CancelOperation accepts any id.
                            Rel = "self",
                            Method = "POST",
                            Href = Url.Link(
                                nameof(RequestUninstall),
                                new
                                {
                                    app = descriptor.Command.Payload.Manifest.Name,
                                })
                        }
                    }
                };

                // 202 Accepted with ApplicationUninstallAccepted and the operation id.
                return new AcceptedResult(uri, response);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }


    /// <summary>
    /// Запрос на ремонт приложения и(или) связанных с ним приложений
    /// </summary>
    /// <param name="app">Имя приложения для ремонта</param>
    /// <param name="appVersion">Указывается требуемая ремонтируемая версия или значение по умолчанию - 0.0.0 - Latest</param>
    /// <param name="channel">Указывается требуемый канал обновлений или Stable</param>
    /// <param name="cache">Указывается расположение кэша обновлений для загрузки и установки приложения</param>
    /// <param name="repairRelatedApps">Ремонтировать связанные приложения или только указанное по имени</param>
    [HttpPost("repair/{app}", Name = nameof(RequestRepair))]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 403)]
    public async Task<IActionResult> RequestRepair(
        string app,
        [FromQuery] string appVersion = "",
        [FromQuery] string channel = "",
        [FromQuery] string cache = "",
        [FromQuery] bool repairRelatedApps = false)
    {
        // The repair validation returns a bare verdict with no related list. It is given app,
        // appVersion and channel only, so cache and repairRelatedApps are not part of validation.
        var result = await _mediator.Send(new ValidateRepairQuery(app, appVersion, channel));

        // The verdicts map to 400 for bad input, 403 for busy or conflicting state, and 409 for an
        // empty list. CanInstall is the only verdict that starts a repair.
        switch (result)
        {
            case ValidateRepairResult.ApplicationNameWasNotProvider:
                return BadRequest(
                    new RequestGenericResponse<RequestRepairStatusCodes>(RequestRepairStatusCodes.ApplicationNameWasNotProvidedInQuery));
            case ValidateRepairResult.BadVersionMask:
                return BadRequest(
                    new RequestGenericResponse<RequestRepairStatusCodes>(RequestRepairStatusCodes.VersionMaskWasProvidedIncorrect));
            // A channel rejected by validation is a 400. This verdict appears only on the repair
            // route.
            case ValidateRepairResult.BadChannel:
                return BadRequest(
                    new RequestGenericResponse<RequestRepairStatusCodes>(RequestRepairStatusCodes.ChannelWasProvidedIncorrect));
            // An unknown application and an uninstalled version share one 400 code.
            case ValidateRepairResult.ApplicationHadBeenNotFound:
            case ValidateRepairResult.VersionIsNotInstalled:
                return BadRequest(
                    new RequestGenericResponse<RequestRepairStatusCodes>(RequestRepairStatusCodes.RepairingAppNotRegisteredInSystemOrApiCalled));
            // A running manager, a running application and healing in progress all produce 403
            // with ApplicationsManagerIsAlreadyRunningInSystem.
            case ValidateRepairResult.ApplicationManagerAlreadyIsRunning:
            case ValidateRepairResult.AppIsRunning:
            case ValidateRepairResult.HealingIsRunning:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestRepairStatusCodes>(RequestRepairStatusCodes.ApplicationsManagerIsAlreadyRunningInSystem));
            case ValidateRepairResult.RelatedApplicationsAlreadyInstalledWithBadVersions:
                return BuildResponse(HttpStatusCode.Forbidden,
                    new RequestGenericResponse<RequestRepairStatusCodes>(RequestRepairStatusCodes.RelatedApplicationsAlreadyInstalled));
            case ValidateRepairResult.ApplicationsListEmpty:
                // On this route the empty-list refusal is 409 Conflict, while install and update
                // answer the same condition with 403.
                return BuildResponse(HttpStatusCode.Conflict,
                    new RequestGenericResponse<RequestRepairStatusCodes>(RequestRepairStatusCodes.InstallingApplicationsListEmpty));
            case ValidateRepairResult.CanInstall:
                // A new id for this repair operation, exposed in the Entity and in the cancel
                // link.
                var operationId = Guid.NewGuid();
                var src = new CancellationTokenSource();
                
                // The command is built from the raw query values, including a channel that
                // defaults to an empty string on this route and the repairRelatedApps flag.
                var cmd = new RepairCommand(app, appVersion, channel, operationId, cache, repairRelatedApps, src);

                // The links below read the manifest from the returned descriptor's command, as on
                // the install route.
                var descriptor = await _operationsManager.RunOperation(cmd);

                // Empty location, so the 202 carries no Location header.
                var uri = "";
                var response = new HalResponse<RequestAcceptedResponse<RequestRepairStatusCodes>>
                {
                    Entity = new RequestAcceptedResponse<RequestRepairStatusCodes>(
                        cmd.Payload.Id.ToString(),
                        RequestRepairStatusCodes.ApplicationsRepairAccepted),
                    Links = new Link[]
                    {
                        new()
                        {
                            // The self link targets the repair route with the resolved name,
                            // version and channel as query values.
                            Rel = "self",
                            Method = "POST",
                            Href = Url.Link(
                                nameof(RequestRepair),
                                new
                                {
                                    app = descriptor.Command.Payload.Manifest.Name,
                                    appVersion = descriptor.Command.Payload.Manifest.FullVersionName,
                                    channel = descriptor.Command.Payload.Manifest.Channel
                                })
                        },
                        new()
                        {
                            Rel = "cancel",
                            Method = "PUT",
                            Href = Url.Link(
                                nameof(CancelOperation),
                                new
                                {
                                    operationId = descriptor.Command.Payload.Id
                                })
                        }
                    }
                };

                // 202 Accepted with ApplicationsRepairAccepted, the operation id, and self and
                // cancel links.
                return new AcceptedResult(uri, response);
            default:
                // An unmapped repair verdict throws and leaves the action.
                throw new ArgumentOutOfRangeException();
        }
    }
        
    /// <summary>
    /// Used wherever a reply needs a status code without a dedicated ControllerBase helper: 200
    /// with a body, 403, 404, 409 and 500. The content goes through the same output formatters and
    /// content negotiation as BadRequest's body.
    /// </summary>
    private static ObjectResult BuildResponse(HttpStatusCode statusCode, object content)
    {
        // The HttpStatusCode enum value is cast to its numeric code, for example Forbidden becomes
        // 403, and set on the ObjectResult.
        var result = new ObjectResult(content)
        {
            StatusCode = (int)statusCode
        };

        return result;
    }
}
