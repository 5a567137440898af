/*
 * Hooks every IDeviceManager component resolved from the Autofac container so that, once an
 * instance is activated, an ArmButtonsMonitor wrapping it is passed to ArmButtonsBehavior.Attach.
 * The monitor follows the device manager's selection and connection events to track the active
 * device, and reports changes of ArmAsMouseEnabled through PropertyChanged. Device button presses
 * are forwarded as FrontButtonPressed or BackButtonPressed on the UI thread, but only between
 * EnableEvents and DisableEvents calls.
 */
using Autofac;
using Autofac.Core;
using Autofac.Core.Registration;
using Autofac.Core.Resolving.Pipeline;
using Caliburn.Micro;
using GarroDex.Presentation.Behaviors;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.StateMachines;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace GarroDex.Presentation
{
    [ExcludeFromCodeCoverage]
    public class ArmButtonsModule : Module
    {
        protected override void AttachToComponentRegistration(IComponentRegistryBuilder componentRegistry, IComponentRegistration registration)
        {
            // Matched by the concrete implementation type, so a component registered under another
            // service still qualifies if its concrete type implements IDeviceManager.
            if (typeof(IDeviceManager).IsAssignableFrom(registration.Activator.LimitType))
            {
                registration.PipelineBuilding += (_, pipeline) => pipeline.Use(
                    PipelinePhase.Activation,
                    MiddlewareInsertionMode.EndOfPhase,
                    (context, next) =>
                    {
                        // Runs the rest of the activation first so context.Instance holds the
                        // finished device manager before the monitor subscribes to it; this runs
                        // on every activation, so each new instance gets its own monitor.
                        next(context);
                        OnDeviceManagerRegistrationActivated(this, new ActivatedEventArgs<object>(context, context.Service, context.Registration, context.Parameters, context.Instance));
                    });
            }
        }

        private void OnDeviceManagerRegistrationActivated(object? sender, ActivatedEventArgs<object> e)
        {
            ArmButtonsBehavior.Attach(new ArmButtonsMonitor((IDeviceManager)e.Instance));
        }

        private sealed class ArmButtonsMonitor : IArmButtonsMonitor
        {
            private readonly IDeviceManager _deviceManager;

            private bool _enableEvents;

            private DateTime _lastEnabledDateTime;

            private GarroDex.Interfaces.IGarroDex _activeDevice;

            public ArmButtonsMonitor(IDeviceManager deviceManager)
            {
                _deviceManager = deviceManager;
                // Selecting a device or restoring the connection takes the manager's current
                // Device, while unselecting or losing the connection clears it; each handler
                // raises PropertyChanged because ArmAsMouseEnabled is derived from the active
                // device.
                _deviceManager.DeviceSelected += (sender, args) =>
                {
                    _activeDevice = _deviceManager.Device;                    
                    OnPropertyChanged(nameof(ArmAsMouseEnabled));
                };
                _deviceManager.DeviceUnselected += (sender, args) =>
                {
                    _activeDevice = null;
                    OnPropertyChanged(nameof(ArmAsMouseEnabled));
                };
                _deviceManager.ConnectionToSelectedDeviceLost += (sender, args) =>
                {
                    _activeDevice = null;                    
                    OnPropertyChanged(nameof(ArmAsMouseEnabled));
                };
                _deviceManager.ConnectionToSelectedDeviceRestored += (sender, args) =>
                {
                    _activeDevice = _deviceManager.Device;
                    OnPropertyChanged(nameof(ArmAsMouseEnabled));
                };
                _deviceManager.DeviceButtonPressed += OnDeviceButtonPressed;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public bool ArmAsMouseEnabled
            {
                get
                {
                    // False whenever no device is active, so listeners read false after a
                    // disconnect or unselect.
                    return _activeDevice != null && _activeDevice.ArmAsMouse;
                }
            }

            public event EventHandler FrontButtonPressed;

            public event EventHandler BackButtonPressed;

            public void EnableEvents()
            {
                _enableEvents = true;
                // Stamped so that presses raised before this call are dropped even if they arrive
                // afterwards.
                _lastEnabledDateTime = DateTime.Now;
            }

            public void DisableEvents()
            {
                _enableEvents = false;
            }

            private void OnDeviceButtonPressed(object sender, ArmButtonEventArgs e)
            {
                // For example, a press stamped one second before EnableEvents is ignored even
                // though it is delivered later; while disabled, every press is ignored.
                if (!_enableEvents || e.RaiseDateTime < _lastEnabledDateTime)
                {
                    return;
                }

                // Red maps to back and green to front; any other button sets neither flag, so
                // nothing is raised.
                var isBackButtonPressed = e.Button == ArmButtonType.Red;
                var isFrontButtonPressed = e.Button == ArmButtonType.Green;

                // Handlers run on the UI thread, so subscribers can touch UI state directly.
                Execute.OnUIThread(() =>
                {
                    if (isFrontButtonPressed)
                    {
                        FrontButtonPressed?.Invoke(this, EventArgs.Empty);
                    }
                    if (isBackButtonPressed)
                    {
                        BackButtonPressed?.Invoke(this, EventArgs.Empty);
                    }
                });
            }

            private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
