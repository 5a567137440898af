/*
 * Registers the presentation layer's Autofac components and replaces Caliburn.Micro's view lookup.
 * RegisterTypesOnContainer adds modules, view models scanned from the assemblies already in
 * AssemblySource.Instance, a factory-built network manager, and services with their lifetimes.
 * Configurations installs LocateForModelType into ViewLocator. That locator picks a view from a
 * ViewAttribute matching the context, then falls back to the default naming lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.EightAxis;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.HoleCompensation;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.ViewModels;
using GarroDex.Presentation.ViewModels.Arm;
using GarroDex.Presentation.ViewModels.Prompts;

namespace GarroDex.Presentation
{
    [ExcludeFromCodeCoverage]
    public static class PresentationModule
    {
        public static void RegisterTypesOnContainer(ContainerBuilder builder)
        {
            builder.RegisterModule<ArmButtonsModule>();
            builder.RegisterModule(new HelpSystemModule());

            //register ViewModels
            {
                // A type qualifies if its name ends with "ViewModel" and it has an interface whose
                // simple name is INotifyPropertyChanged. The interface registrations below are
                // separate from these self registrations, so one class resolved by its type and by
                // its interface can give different instances.
                builder.RegisterAssemblyTypes(AssemblySource.Instance.ToArray())
                       .Where(type => type.Name.EndsWith("ViewModel"))
                       .Where(type => type.GetInterface(typeof(INotifyPropertyChanged).Name) != null)
                       .AsSelf()
                       .InstancePerDependency();
            }

            //register ServiceFactory
            builder.Register(c => new GarroDexInterfaceFactory()).As<GarroDexInterfaceFactory>().InstancePerLifetimeScope();
            // The manager comes from the factory resolved in the same scope, so each lifetime
            // scope holds one factory and one manager.
            builder.Register(c => c.Resolve<GarroDexInterfaceFactory>().CreateINetworkConfigurationManager()).As<INetworkConfigurationManager>().InstancePerLifetimeScope();

            //register our services
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().InstancePerLifetimeScope();
            // Lifetime-scope services are shared inside a scope; the per-dependency managers below
            // give each consumer its own instance.
            builder.RegisterType<AtlServiceManager>().As<IAtlServiceManager>().InstancePerLifetimeScope();
            builder.RegisterType<DeviceManager>().As<IDeviceManager>().InstancePerLifetimeScope();
            builder.RegisterType<ProbesManager>().As<IProbesManager>().InstancePerLifetimeScope();
            builder.RegisterType<LlpManager>().As<ILlpManager>().InstancePerDependency();
            // The Services prefix binds these to the interfaces in GarroDex.Presentation.Services.
            builder.RegisterType<TiltManager>().As<Services.ITiltManager>().InstancePerDependency();
            builder.RegisterType<LevelManager>().As<Services.ILevelManager>().InstancePerDependency();
            builder.RegisterType<BaseDeflectionManager>().As<Services.IBaseDeflectionManager>().InstancePerDependency();
            builder.RegisterType<SphereCompensationManager>().As<Services.ISphereCompensationManager>().InstancePerDependency();
            builder.RegisterType<HardProbePlaneCompensationManager>().As<Services.IHardProbePlaneCompensationManager>().InstancePerDependency();
            builder.RegisterType<LlpPlaneCompensationManager>().As<ILlpPlaneCompensationManager>().InstancePerDependency();
            builder.RegisterType<HoleCompensationManager>().As<Services.IHoleCompensationManager>().InstancePerDependency();
            builder.RegisterType<ArmCompensationManager>().As<IArmCompensationManager>().InstancePerDependency();
            builder.RegisterType<SpatManager>().As<Services.ISpatManager>().InstancePerDependency();
            builder.RegisterType<DialogManagerViewModel>().As<IDialogManager>().InstancePerLifetimeScope();
            // One WindowManagerAsync per scope serves both window-manager interfaces.
            builder.RegisterType<WindowManagerAsync>().As<IWindowManager, IWindowManagerAsync>().InstancePerLifetimeScope();
            builder.RegisterType<ViewModelsFactory>().As<IViewModelsFactory>().InstancePerLifetimeScope();

            builder.RegisterType<PromptsViewModel>().As<IPromptManager>().InstancePerLifetimeScope();
            builder.RegisterType<BusyIndicatorService>().As<IBusyIndicatorService>().InstancePerLifetimeScope();

            builder.RegisterType<MainViewModel>().As<IShell>().InstancePerLifetimeScope();
            builder.RegisterType<NavigationViewModel>().As<INavigationService>().InstancePerLifetimeScope();
            // SingleInstance shares one object across every scope of the container.
            builder.RegisterType<FileManager>().As<IFileManager>().SingleInstance();
            builder.RegisterType<ValidationManager>().As<IValidationManager>().SingleInstance();
            
            // Autofac uses the last registration of a service as its default, so these override
            // the scan for these types, or are their only registration if the scan skipped them.
            builder.RegisterType<UsbAdapterViewModel>().InstancePerDependency();
            builder.RegisterType<BluetoothAdapterViewModel>().InstancePerDependency();
            builder.RegisterType<WifiAdapterViewModel>().InstancePerDependency();
            builder.RegisterType<EthernetAdapterViewModel>().InstancePerDependency();
			builder.RegisterType<HoleCompensationViewModel>().InstancePerDependency();

            builder.RegisterType<HardwareConfigurationSettingViewModel>().As<IHardwareConfigurationSetting>().InstancePerDependency();
            builder.RegisterType<EightAxisApplicationService>().As<IEightAxisApplicationService>().InstancePerDependency();
        }

        /// <summary>
        /// Until this runs, Caliburn.Micro uses its default view lookup.
        /// </summary>
        public static void Configurations()
        {
            ViewLocator.LocateForModelType = LocateForModelType;
        }

        /// <summary>
        /// If both types live in the same assembly, that assembly appears twice.
        /// </summary>
        public static IEnumerable<Assembly> SelectAssemblies()
        {
            return new[]
            {
                typeof(DialogViewModelBase).Assembly,
                typeof(IProbeManagementProbeItem).Assembly,
            };
        }

        /// <summary>
        /// This is a public static field, so other code can replace it.
        /// </summary>
        public static Func<Type, DependencyObject, object, UIElement> LocateForModelType = (modelType, displayLocation, context) =>
        {
            Type viewType;
            if (context != null)
            {
                // Only attributes declared on the model type itself count, since inherit is false.
                // The first one whose Context equals the given context wins.
                viewType = modelType.GetCustomAttributes(typeof(ViewAttribute), false)
                    .OfType<ViewAttribute>()
                    .FirstOrDefault(x => x.Context.Equals(context))
                    ?.ViewType;

                if (viewType == null)
                {
                    // With a context, viewType is never null here, because UIElement is the last
                    // fallback.
                    viewType = ViewLocator.LocateTypeForModelType(modelType, displayLocation, context) ??
                               typeof(UIElement);
                }
            }
            else
            {
                // Without a context, ViewAttributes are ignored and only the default naming lookup
                // is used.
                viewType = ViewLocator.LocateTypeForModelType(modelType, displayLocation, null);
            }

            if (viewType != null)
            {
                return ViewLocator.GetOrCreateViewType(viewType);
            }

            // Reached only when there is no context and the default lookup finds nothing.
            return new TextBlock {Text = $"Cannot find view for {modelType}."};
        };
    }
}
