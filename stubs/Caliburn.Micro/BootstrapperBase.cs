// Stand-in for Caliburn.Micro 3.x BootstrapperBase: hooks the WPF application's startup, exit
// and dispatcher exceptions, fills IoC and AssemblySource from the subclass, and shows the root
// view.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public abstract class BootstrapperBase
    {
        private readonly bool _useApplication;
        private bool _isInitialized;

        protected BootstrapperBase(bool useApplication = true)
        {
            _useApplication = useApplication;
        }

        protected Application Application { get; private set; }

        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            if (_useApplication && System.Windows.Application.Current != null)
            {
                Application = System.Windows.Application.Current;
                Application.Startup += OnStartup;
                Application.Exit += OnExit;
                Application.DispatcherUnhandledException += OnUnhandledException;
            }

            AssemblySource.Instance.AddRange(SelectAssemblies());
            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        /// <summary>
        /// The assemblies views and view models are looked up in: the application's by default.
        /// </summary>
        protected virtual IEnumerable<System.Reflection.Assembly> SelectAssemblies()
        {
            return new[] { System.Reflection.Assembly.GetEntryAssembly() ?? GetType().Assembly };
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { GetInstance(service, null) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Resolves the model and shows it in a window through the registered window manager.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>()
        {
            var windowManager = (IWindowManager)GetInstance(typeof(IWindowManager), null) ?? new WindowManager();
            windowManager.ShowWindow(GetInstance(typeof(TViewModel), null));
        }
    }
}
