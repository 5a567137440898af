/*
 * Sets up context-sensitive help for Autofac-resolved components and Caliburn.Micro windows. Load
 * picks, for each of the two device families, the culture-specific help page or else the neutral
 * one, registers a WebHelpManager for each page that exists, and records in HelpFilesFound whether
 * any did. When some exist, it registers a device-aware IHelpManager and a shared
 * IHelpContextManager; every IHelpContext activated afterwards is added to that manager and
 * removed again when its lifetime scope is disposed. A view-locator hook gives every
 * VelnonorWindow a help button that opens help for the current contexts.
 */
using Autofac;
using Autofac.Core;
using Autofac.Core.Resolving.Pipeline;
using Autofac.Core.Registration;
using Caliburn.Micro;
using Velnonor.Ux.Controls;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.Services;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace GarroDex.Presentation
{
    [ExcludeFromCodeCoverage]
    public class HelpSystemModule : Module
    {
        /// <summary>
        /// Set in Load and read by the registration hook and the view-locator hook; Autofac runs
        /// Load before attaching to registrations, so the registration check sees the final value.
        /// </summary>
        private bool HelpFilesFound { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            var helpManagers  = new Dictionary<ActiveDeviceHelpManager.GarroDex, IHelpManager>();
           
            // If the culture-specific page is missing, the neutral one is tried; if that is
            // missing too, no manager is added for this family and a warning names both paths.
            var torraRiaMaxHelpLocation = File.Exists(HelpPaths.TorraRiaMaxHelpFileCurrentCulture) ? HelpPaths.TorraRiaMaxHelpFileCurrentCulture : HelpPaths.TorraRiaMaxHelpFile;

            if (File.Exists(torraRiaMaxHelpLocation))
            {
                var torraRiaMaxHelpManager = new WebHelpManager(torraRiaMaxHelpLocation);
                helpManagers.Add(ActiveDeviceHelpManager.GarroDex.TorraRiaMax, torraRiaMaxHelpManager);
            }
            else
            {
                Serilog.Log.ForContext<HelpSystemModule>()
                    .Warning("Help files '{TorraRiaMaxHelpFileCurrentCulture}' and '{TorraRiaMaxHelpFile}' not found", HelpPaths.TorraRiaMaxHelpFileCurrentCulture, HelpPaths.TorraRiaMaxHelpFile);
            }

            var quantumXSeriesHelpLocation = File.Exists(HelpPaths.QuantumXSeriesHelpFileCurrentCulture) ? HelpPaths.QuantumXSeriesHelpFileCurrentCulture : HelpPaths.QuantumXSeriesHelpFile;

            if (File.Exists(quantumXSeriesHelpLocation))
            {
                var quantumXSeriesHelpManager = new WebHelpManager(quantumXSeriesHelpLocation);
                helpManagers.Add(ActiveDeviceHelpManager.GarroDex.QuantumX, quantumXSeriesHelpManager);
            }
            else
            {
                Serilog.Log.ForContext<HelpSystemModule>()
                    .Warning("Help files '{QuantumXSeriesHelpFileCurrentCulture}' and '{QuantumXSeriesHelpFile}' not found", HelpPaths.QuantumXSeriesHelpFileCurrentCulture, HelpPaths.QuantumXSeriesHelpFile);
            }

            HelpFilesFound = helpManagers.Any();

            // The hooks are installed even without help files, so every VelnonorWindow still shows
            // a help button, only disabled.
            AddCaliburnHooks();

            // Returning here leaves IHelpManager and IHelpContextManager unregistered, which is
            // why the registration hook and the view hook both check HelpFilesFound before using
            // them.
            if (!HelpFilesFound)
            {
                Serilog.Log.ForContext<HelpSystemModule>().Warning("No help files found. Skipping help system initialization");
                return;
            }

            // Both are singletons, so every help context shares one manager, and the dictionary
            // captured here is the one filled above.
            builder.Register(c => new ActiveDeviceHelpManager(c.Resolve<IDeviceManager>(), helpManagers)).As<IHelpManager>().SingleInstance();
            builder.Register(c => new HelpContextManager(c.Resolve<IHelpManager>(), "Default")).As<IHelpContextManager>().SingleInstance();
        }

        protected override void AttachToComponentRegistration(IComponentRegistryBuilder componentRegistry, IComponentRegistration registration)
        {
            if (!HelpFilesFound)
            {
                return;
            }

            // Only registrations whose concrete type implements IHelpContext get the middleware,
            // which runs after activation so the finished instance can be added.
            if (typeof(IHelpContext).IsAssignableFrom(registration.Activator.LimitType))
            {
                registration.PipelineBuilding += (_, pipeline) => pipeline.Use(
                    PipelinePhase.Activation,
                    MiddlewareInsertionMode.EndOfPhase,
                    (context, next) =>
                    {
                        next(context);
                        OnHelpContextComponentRegistrationActivated(this, new ActivatedEventArgs<object>(context, context.Service, context.Registration, context.Parameters, context.Instance));
                    });
            }
        }

        private void OnHelpContextComponentRegistrationActivated(object? sender, ActivatedEventArgs<object> e)
        {
            var helpContext = (IHelpContext)e.Instance;
            // Resolved from the activating context, which yields the single shared manager
            // registered in Load.
            var helpContextManager = e.Context.Resolve<IHelpContextManager>();
            helpContextManager.Add(helpContext);

            var releaseAction = new ReleaseAction(() => helpContextManager.Remove(helpContext));            
            // Disposing the resolving lifetime scope disposes the ReleaseAction, which removes the
            // context, so a context is not kept in the manager past its scope.
            e.Context.Resolve<ILifetimeScope>().Disposer.AddInstanceForDisposal(releaseAction);
        }

        [ExcludeFromCodeCoverage]
        private void AddCaliburnHooks()
        {
            // The previous delegate is kept and called first, so earlier view-locator behaviour is
            // preserved and only VelnonorWindow results are changed.
            var getOrCreateViewType = ViewLocator.GetOrCreateViewType;

            ViewLocator.GetOrCreateViewType = viewType =>
            {
                var view = getOrCreateViewType(viewType);

                if (view is not VelnonorWindow velnonorWindow)
                {
                    return view;
                }

                // Visible on every VelnonorWindow but enabled only when help files were found.
                velnonorWindow.IsHelpButtonVisible = true;
                velnonorWindow.IsHelpButtonEnabled = false;

                if (!HelpFilesFound)
                {
                    return view;
                }

                velnonorWindow.IsHelpButtonEnabled = true;

                // The manager is resolved at click time through IoC, not when the view is created.
                velnonorWindow.HelpButtonClick += (sender, args) => IoC.Get<IHelpContextManager>().ShowHelp();

                return view;
            };
        }

        [ExcludeFromCodeCoverage]
        private class ReleaseAction : IDisposable
        {
            private readonly Action _action;

            private bool _isDisposed;

            public ReleaseAction(Action action)
            {
                _action = action;
            }

            public void Dispose()
            {
                // Guards against a second Dispose, so the removal runs at most once.
                if (_isDisposed)
                {
                    return;
                }

                _isDisposed = true;
                _action();
            }
        }

        [ExcludeFromCodeCoverage]
        private class ActiveDeviceHelpManager : IHelpManager
        {
            private readonly IDeviceManager _deviceManager;

            private readonly IDictionary<GarroDex, IHelpManager> _helpManagers;

            public ActiveDeviceHelpManager(IDeviceManager deviceManager, IDictionary<GarroDex, IHelpManager> helpManagers)
            {
                _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
                _helpManagers = helpManagers ?? throw new ArgumentNullException(nameof(helpManagers));

                // An empty dictionary is rejected so that the First() fallback in
                // GetActiveDeviceHelpManager always has an entry.
                if (!_helpManagers.Any())
                {
                    throw new ArgumentException("There must be at least one help manager.", nameof(helpManagers));
                }
            }

            public bool Contains(string topic)
            {
                return GetActiveDeviceHelpManager()?.Contains(topic) == true;
            }

            public void ShowHelp(string topic)
            {
                GetActiveDeviceHelpManager()?.ShowHelp(topic);
            }

            private IHelpManager GetActiveDeviceHelpManager()
            {                
                // The three scan-arm models use the TorraRiaMax help and every other type uses the
                // QuantumX help; when the preferred page was not found, the first registered
                // manager is used, e.g. a scan arm with only QuantumX help gets the QuantumX
                // manager.
                if (_deviceManager.DeviceType == global::GarroDex.Interfaces.GarroDexModel.GarroDexScanArm ||
                    _deviceManager.DeviceType == global::GarroDex.Interfaces.GarroDexModel.FusionScanArmLongLaser ||
                    _deviceManager.DeviceType == global::GarroDex.Interfaces.GarroDexModel.FusionScanArmMidLaser)
                {
                    _helpManagers.TryGetValue(GarroDex.TorraRiaMax, out var torraRiaMaxHelpManager);

                    return torraRiaMaxHelpManager ?? _helpManagers.First().Value;
                }
                else
                {
                    _helpManagers.TryGetValue(GarroDex.QuantumX, out var quantumXSeriesHelpManager);

                    return quantumXSeriesHelpManager ?? _helpManagers.First().Value;
                }
            }

            public enum GarroDex
            {
                TorraRiaMax,

                QuantumX
            }
        }
    }
}
