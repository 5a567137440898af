/*
 * Hosts one arm dialog per call on top of Caliburn.Micro and Autofac. The constructor runs
 * Initialize, which has Caliburn call Configure to build the container once; Caliburn's own
 * lookups then go through GetInstance, GetAllInstances and BuildUp. ShowDialogAsync opens a
 * lifetime scope and has OpenAsync turn the dialog name into a loaded screen. It then attaches an
 * ArmChanges watcher to the shell's navigation, navigates, and waits in ShowShell's modal window
 * until it closes. The scope ends with each call, and the container lives until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Autofac;
using Caliburn.Micro;
using GarroDex.Presentation;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.ViewModels;
using GarroDex.Presentation.ViewModels.Arm;
using GarroDex.Presentation.ViewModels.Calibration;
using GarroDex.Presentation.ViewModels.Probe;
using GarroDex.Presentation.HoleCompensation;

namespace GarroDex.DialogsHost
{
    /// <summary>
    /// Starts the arm dialogs of GarroDex.Presentation: its Autofac module and Caliburn setup,
    /// then the screen a dialog name stands for, loaded for the arm and shown in the shell window
    /// (MainView) owned by the launcher's window.
    /// </summary>
    internal sealed class ArmDialogsBootstrapper : BootstrapperBase, IDisposable
    {
        /// <summary>
        /// Built once by Configure during Initialize and shared by every dialog scope; it is null
        /// only if Configure has not run.
        /// </summary>
        private IContainer _container;

        public ArmDialogsBootstrapper() : base(false)
        {
            Initialize();
        }

        /// <summary>
        /// Shows the dialog and returns whether it changed the arm (see <see cref="ArmChanges"/>):
        /// a compensation that succeeded, or a save the probe, scanner or hardware screen ran. The
        /// diagnostics only read. An unknown name or a screen that cannot load shows nothing.
        /// </summary>
        public async Task<bool> ShowDialogAsync(DialogHostArguments arguments)
        {
            // Everything the dialog resolves is tied to this scope and is disposed when the method
            // returns, which is after the window has closed.
            using var scope = _container.BeginLifetimeScope();
            var dialog = await OpenAsync(scope, arguments.Dialog, arguments.DeviceSerialNumber);
            // Null covers both an unknown name and a screen whose load reported false; nothing is
            // shown and no change is reported.
            if (dialog == null)
            {
                return false;
            }

            var shell = (MainViewModel)scope.Resolve<IShell>();
            // The watcher must exist before NavigateTo, because it only sees screens through the
            // ActiveItem change; created later, it would miss the opening screen. For the hardware
            // screen it also captures OriginalModel as loaded by OpenAsync, so only a later
            // replacement counts as a change.
            var changes = new ArmChanges(scope.Resolve<IEventAggregator>(), (NavigationViewModel)shell.Navigation);
            shell.Navigation.NavigateTo(dialog);
            ShowShell(shell, arguments.ParentHandle);
            // ShowShell returns only after the window has closed, so this reads every record the
            // screens left during the session.
            return changes.Changed;
        }

        private static async Task<IDialog> OpenAsync(ILifetimeScope scope, string dialogName, string deviceSerialNumber)
        {
            var factory = scope.Resolve<IViewModelsFactory>();
            // Names are matched exactly and case-sensitively. The three list screens and the five
            // graphs return null when their load or start reports false.
            switch (dialogName)
            {
                case "Probes":
                    var probes = factory.GetInstance<ProbeManagementViewModel>();
                    return await probes.LoadConfigurations(deviceSerialNumber, true) ? probes : null;
                case "HardwareConfiguration":
                    var hardware = factory.GetInstance<HardwareConfigurationViewModel>();
                    return await hardware.LoadConfigurations(deviceSerialNumber, true) ? hardware : null;
                case "Diagnostics":
                    var diagnostics = factory.GetInstance<DiagnosticsViewModel>();
                    return await diagnostics.LoadConfigurations(deviceSerialNumber, true) ? diagnostics : null;
                case "DiagnosticTilt":
                    return await StartGraph(factory.GetInstance<DiagnosticTiltViewModel>(), deviceSerialNumber);
                case "DiagnosticLevel":
                    return await StartGraph(factory.GetInstance<DiagnosticLevelViewModel>(), deviceSerialNumber);
                case "DiagnosticBaseDeflection":
                    return await StartGraph(factory.GetInstance<DiagnosticBaseDeflectionViewModel>(), deviceSerialNumber);
                case "TemperatureGraph":
                    return await StartGraph(factory.GetInstance<DiagnosticTemperatureGraphViewModel>(), deviceSerialNumber);
                case "TemperatureStability":
                    return await StartGraph(factory.GetInstance<DiagnosticTemperatureStabilityGraphViewModel>(), deviceSerialNumber);
                // Calibration screens are shown even if LoadData fails, since LoadCalibration does
                // not look at a result.
                case "Spat":
                    return await LoadCalibration(factory.GetInstance<SinglePointArticulationTestViewModel>(), deviceSerialNumber);
                case "ArmCompensation":
                    return await LoadCalibration(factory.GetInstance<ArmCalibrationViewModel>(), deviceSerialNumber);
                case "HoleCompensation":
                    return await LoadCalibration(factory.GetInstance<HoleCompensationViewModel>(), deviceSerialNumber);
                case "SphereCompensation":
                    return await LoadCalibration(factory.GetInstance<SphereCalibrationViewModel>(), deviceSerialNumber);
                case "PlaneCompensation":
                    return await LoadCalibration(factory.GetInstance<LlpPlaneCalibrationViewModel>(), deviceSerialNumber);
                case "ScannerControl":
                    return await OpenScannerControl(scope, factory, deviceSerialNumber);
                default:
                    return null;
            }
        }

        private static async Task<IDialog> StartGraph(GraphicBaseViewModel graph, string deviceSerialNumber)
        {
            return await graph.StartReadingData(deviceSerialNumber, true) ? graph : null;
        }

        private static async Task<IDialog> LoadCalibration(ICalibrationViewModel calibration, string deviceSerialNumber)
        {
            await calibration.LoadData(deviceSerialNumber, true);
            return calibration;
        }

        /// <summary>
        /// The screen of the laser line probe the arm has active.
        /// </summary>
        private static async Task<IDialog> OpenScannerControl(ILifetimeScope scope, IViewModelsFactory factory, string deviceSerialNumber)
        {
            // The arm must be selected by serial number before its active laser line probe is
            // asked for, and a failure at either step shows nothing.
            if (!await scope.Resolve<IDeviceManager>().SelectDevice(deviceSerialNumber))
            {
                return null;
            }

            var laserLineProbe = await scope.Resolve<IProbesManager>().GetActiveLlp();
            if (laserLineProbe == null)
            {
                return null;
            }

            // The factory picks the probe view model from the probe's type, and the screen is
            // shown only if SetCurrentProbe accepts the probe.
            var probeViewModel = factory.CreateProbeViewModel(laserLineProbe.Type);
            return await probeViewModel.SetCurrentProbe(laserLineProbe, deviceSerialNumber) ? probeViewModel : null;
        }

        /// <summary>
        /// The shell window, owned by the launcher's window, until the last screen closes.
        /// </summary>
        private static void ShowShell(MainViewModel shell, IntPtr parentHandle)
        {
            var window = (Window)ViewLocator.LocateForModel(shell, null, null);
            // Setting Owner to the launcher's handle makes the launcher's window the owner of this
            // one; the helper is kept in Tag along with the window.
            window.Tag = new WindowInteropHelper(window) { Owner = parentHandle };
            ViewModelBinder.Bind(shell, window, null);
            ((IActivate)shell).Activate();
            // Closing the last screen deactivates the shell with WasClosed, which closes the
            // window. IsVisible is false once the window has closed, so the deactivation raised
            // from window.Closed below does not call Close a second time.
            shell.Deactivated += (sender, args) =>
            {
                if (args.WasClosed && window.IsVisible)
                {
                    window.Close();
                }
            };
            window.Closed += (sender, args) => ((IDeactivate)shell).Deactivate(true);
            window.ShowDialog();
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            return PresentationModule.SelectAssemblies();
        }

        protected override void Configure()
        {
            PresentationModule.Configurations();
            var builder = new ContainerBuilder();
            PresentationModule.RegisterTypesOnContainer(builder);
            _container = builder.Build();
        }

        protected override object GetInstance(Type service, string key)
        {
            // The key is ignored, and Autofac throws for a service with no registration.
            return _container.Resolve(service);
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            // Asks Autofac for an IEnumerable of the service, which yields every registration
            // (possibly none), then copies it into a list.
            return ((IEnumerable<object>)_container.Resolve(typeof(IEnumerable<>).MakeGenericType(service))).ToList();
        }

        protected override void BuildUp(object instance)
        {
            _container.InjectProperties(instance);
        }

        public void Dispose()
        {
            // The ?. makes Dispose harmless when the container was never built.
            _container?.Dispose();
        }
    }
}
