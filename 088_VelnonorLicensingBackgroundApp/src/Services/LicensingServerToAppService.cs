/*
 * Implements the gRPC server side that the licensing service calls into this background app,
 * turning each incoming request into a UI action or an event. Window requests go through the
 * window manager, keyed by a client id read from the call headers. The window id goes back as the
 * 16 bytes of a GUID, which CloseWindow turns back into the same GUID. License and driver notices
 * are converted with ModelConverter and raised on the licensing monitor, while status and
 * navigation messages are forwarded as mediator requests. ShowLicenseSelectionWindow alone blocks
 * until the user closes its dialog.
 */
using Velnonor.Licensing.BackgroundApp.Converters;

using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.Core.Mediator;
using Velnonor.Licensing.Core.Mediator.Requests;
using Velnonor.Licensing.Core.RealtimeCache;

using Velnonor.Licensing.ExperimentalFeatures;

using Velnonor.Licensing.Service.Library.ServerToApp;

using Velnonor.Licensing.UI.Helpers;
using Velnonor.Licensing.UI.Models;
using Velnonor.Licensing.UI.ViewModels;
using Velnonor.Licensing.UI.Views;
using Velnonor.Licensing.UI.Views.Controls;
using VELNONOR.Rx.Extensions;
using VELNONOR.Rx.Extensions.Schedulers;
using Google.Protobuf;

using Grpc.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Velnonor.Licensing.BackgroundApp.Services;

#pragma warning disable CA1707 // This type has a few base service methods that can be overidden and generates a lot of noise, all these standard methods follow the Pascal naming convention.
/// <summary>
/// Every override returns an already completed Task, so each handler does its work synchronously on
/// the thread serving the call.
/// </summary>
internal class LicensingServerToAppService : Service.Library.ServerToApp.LicensingServerToAppAPI.LicensingServerToAppAPIBase
{
    private readonly IWindowManager _windowManager;
    private readonly ILicensingMonitor _licensingMonitor;
    private readonly IMediator _mediator;
    private readonly IRealTimeCache _realTimeCache;
    private readonly ISchedulerProvider _schedulerProvider;
    private readonly IExperimentalFeature _experimentalFeatures;

    public LicensingServerToAppService(IWindowManager windowManager, ILicensingMonitor licensingMonitor, IMediator mediator, IRealTimeCache realTimeCache, ISchedulerProvider schedulerProvider, IExperimentalFeature experimentalFeatures)
    {
        _windowManager = windowManager;
        _licensingMonitor = licensingMonitor;
        _mediator = mediator;
        _realTimeCache = realTimeCache;
        _schedulerProvider = schedulerProvider;
        _experimentalFeatures = experimentalFeatures;
    }

    public override Task<ShowMessageReply> ShowMessage(ShowMessageRequest request, ServerCallContext context)
    {
        // Guid.Empty when the caller sent no client id header; a header value that is not a GUID
        // makes Guid.Parse throw out of this handler.
        Guid clientId = GetClientId(context);
        // Callback handed to the window manager so the view model is built and attached to the
        // window it creates, as a Yes/No dialog with the request's title, type and message.
        void SetViewModel(PromptDialogControl window)
        {
            MessageViewModel viewModel = new(request.Title, request.Type, DialogMode.YesNo)
            {
                Message = request.Message
            };
            window.DataContext = viewModel;
        }

        // Passes false here, where the license chooser passes true; the returned id is what a
        // later CloseWindow call has to send back.
        Guid windowId = _windowManager.StartNewWindow<PromptDialogControl, MessageViewModel>(clientId, SetViewModel, false);

        // Guid.ToByteArray gives 16 bytes; an empty id is still sent but reported with Success
        // false.
        return Task.FromResult(new ShowMessageReply
        {
            WindowId = new()
            {
                Value = ByteString.CopyFrom(windowId.ToByteArray())
            },
            Success = windowId != Guid.Empty
        });
    }

    public override Task<CloseWindowReply> CloseWindow(CloseWindowRequest request, ServerCallContext context)
    {
        CloseWindowReply closeWindowReply = new();
        try
        {
            // Rebuilds the GUID from the bytes ShowMessage sent; a value that is not exactly 16
            // bytes makes the constructor throw, which the catch reports as Closed false.
            Guid windowId = new(request.WindowId.Value.ToByteArray());
            Window? window = _windowManager.GetWindow(windowId);

            // An unknown id counts as closed, so closing the same window twice reports Closed true
            // both times.
            if (window is null)
            {
                // The window is already closed.
                closeWindowReply.Closed = true;
            }
            else
            {
                // Close has to run on the window's own dispatcher thread; Invoke waits for it, so
                // Closed is set only after the window has closed.
                window.Dispatcher.Invoke(() => window.Close());
                closeWindowReply.Closed = true;
            }
        }
        catch
        {
            // Any exception, from parsing the id or from closing, is reported as Closed false
            // rather than as a failed call.
            closeWindowReply.Closed = false;
        }

        return Task.FromResult(closeWindowReply);
    }

    public override Task<BGAppRunningStateReply> BGAppRunningState(BGAppRunningStateRequest request, ServerCallContext context)
    {
        // Replies true unconditionally, so any answer tells the caller this app is up.
        return Task.FromResult(new BGAppRunningStateReply { Success = true });
    }

    public override Task<ShowManagerReply> ShowManager(ShowManagerRequest request, ServerCallContext context)
    {
        // The main window is shown first, then a navigation request picks its page.
        _mediator.Send(new ShowMainWindowRequest());

        NavigationRequest navigationRequest = new();
        switch (request.Page)
        {
            case Service.Library.Common.AppPageEnum.BackButtonHome:
                navigationRequest.Page = AppPage.Home;
                break;
            case Service.Library.Common.AppPageEnum.About:
                navigationRequest.Page = AppPage.About;
                break;
            case Service.Library.Common.AppPageEnum.Licenses:
                // When the LicenseManagerPage experimental feature is off, Page keeps the value a
                // new NavigationRequest has instead of Home, and the request is still sent.
                if (_experimentalFeatures.GetIsActive(ExperimentalFeaturesNames.LicenseManagerPage))
                {
                    navigationRequest.Page = AppPage.Licenses;
                }
                break;
            // Any other page value falls back to Home.
            default:
                navigationRequest.Page = AppPage.Home;
                break;
        }

        _mediator.Send(navigationRequest);
        return Task.FromResult(new ShowManagerReply { Success = true });
    }

    public override Task<LicensesAddedReply> LicensesAdded(LicensesAddedRequest request, ServerCallContext context)
    {
        // Select is deferred, so the conversion runs again each time a subscriber enumerates
        // Containers.
        LicensingChangeArgs licensingChangeArgs = new() { Containers = request.Licenses.Select(x => ModelConverter.Convert(x)) };
        _licensingMonitor.InvokeOnContainerAdded(licensingChangeArgs);
        return Task.FromResult(new LicensesAddedReply());
    }

    public override Task<LicensesRemovedReply> LicensesRemoved(LicensesRemovedRequest request, ServerCallContext context)
    {
        // Same deferred conversion as LicensesAdded, raised as a removal.
        LicensingChangeArgs licensingChangeArgs = new() { Containers = request.Licenses.Select(x => ModelConverter.Convert(x)) };
        _licensingMonitor.InvokeOnContainerRemoved(licensingChangeArgs);
        return Task.FromResult(new LicensesRemovedReply());
    }

    public override Task<LicensesChangedReply> LicensesChanged(LicensesChangedRequest request, ServerCallContext context)
    {
        // Each change pairs the converted previous and current container, so subscribers can
        // compare the two.
        IEnumerable<LicenseContainerUpdate> licenseContainersUpdates = request.Changes.Select(license => new LicenseContainerUpdate { Previous = ModelConverter.Convert(license.Previous), Current = ModelConverter.Convert(license.Current) });
        _licensingMonitor.InvokeOnContainerChanged(new LicensingUpdateChangeArgs { Containers = licenseContainersUpdates });
        return Task.FromResult(new LicensesChangedReply());
    }

    public override Task<DriverStatusReply> DriverStatus(DriverStatusRequest request, ServerCallContext context)
    {
        _licensingMonitor.InvokeOnDriverStateChanged(new(request.IsAlive, request.StatusCode, request.LocalizedDescription, request.AreLicensesInitialized));
        return Task.FromResult(new DriverStatusReply());
    }

    public override Task<LicenseStatusChangedReply> LicenseStatusChanged(LicenseStatusChangedRequest request, ServerCallContext context)
    {
        // License status is forwarded to the UI through the mediator, not the licensing monitor.
        _mediator.Send(new LicenseStatusRequest()
        {
            LicenseId = request.LicenseId,
            Status = request.Status
        });
        return Task.FromResult(new LicenseStatusChangedReply());
    }

    public override Task<LicenseUpdateResultReply> LicenseUpdateResult(LicenseUpdateResultRequest request, ServerCallContext context)
    {
        _mediator.Send(new LicenseUpdateFinishedRequest()
        {
            LicenseId = request.LicenseId,
            UpdateResult = request.Result
        });

        return Task.FromResult(new LicenseUpdateResultReply());
    }

    public override Task<ShowLicenseSelectionWindowReply> ShowLicenseSelectionWindow(ShowLicenseSelectionWindowRequest request, ServerCallContext context)
    {
        ShowLicenseSelectionWindowReply result = new()
        {
            Success = false
        };

        // Converted once into a list, unlike the deferred conversions above, before it goes to the
        // view model.
        List<SimpleLicenseProduct> licenseProducts = [.. request.LicenseProduct.Select(licMsg => ModelConverter.Convert(licMsg))];

        Guid clientId = GetClientId(context);

        // The view model is created before the window so this method keeps a reference to read the
        // choice after the window closes.
        LicenseChooserViewModel viewModel = new(_realTimeCache, _licensingMonitor, _schedulerProvider, licenseProducts);

        void SetViewModel(LicenseChooserView window)
        {
            window.DataContext = viewModel;
            // Lets the view model close its own window once the user chooses or cancels.
            viewModel.CloseWindow = new Action(window.Close);
        }

        // The returned window id is not kept; the result is read from the view model instead.
        _windowManager.StartNewWindow<LicenseChooserView, LicenseChooserViewModel>(clientId, SetViewModel, true);

        // Blocks this call's thread until the view model signals WindowClosedEvent, so the caller
        // gets the selection only after the dialog is gone; if the event is never set this call
        // does not return.
        viewModel.WindowClosedEvent.WaitOne();

        // Success needs both an OK result and a chosen product; a cancel, or OK with nothing
        // selected, returns the Success false reply built at the start.
        if (viewModel.DialogResult == System.Windows.Forms.DialogResult.OK && viewModel.SelectedProductLicense is not null)
        {
            result = new()
            {
                Success = true,
                SelectedLicenseProduct = ModelConverter.Convert(viewModel.SelectedProductLicense),
                RememberLogin = viewModel.RememberLogin
            };
        }

        return Task.FromResult(result);
    }

    private static Guid GetClientId(ServerCallContext context)
    {
        // Reads the velnonor-client-id metadata entry; gRPC metadata keys are lowercase, matching
        // this literal.
        if (context.RequestHeaders.Get("velnonor-client-id") is { } entry)
        {
            return Guid.Parse(entry.Value);
        }

        return Guid.Empty;
    }
}
#pragma warning restore CA1707 // This type has a few base service methods that can be overidden and generates a lot of noise, all these standard methods follow the Pascal naming convention.
