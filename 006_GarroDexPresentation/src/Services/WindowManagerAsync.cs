/*
 * Extends Caliburn.Micro's WindowManager. The async dialog calls go straight to the injected
 * IDialogManager. The synchronous ShowDialog and ShowWindow build windows through the base
 * CreateWindow, which calls EnsureWindow to wrap or reuse the view. A "PtrOwner" entry in the
 * settings dictionary lets callers set a native window handle as owner. When the application's
 * main window is a NavigationWindow, ShowWindow navigates to a page instead of opening a window.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using Caliburn.Micro;
using ViewLocator = Caliburn.Micro.ViewLocator;
using View = Caliburn.Micro.View;

#endregion

namespace GarroDex.Presentation.Services
{
    public class WindowManagerAsync : WindowManager, IWindowManagerAsync
    {
        /// <summary>
        /// Receives both async overloads; this class adds no behavior around them.
        /// </summary>
        private readonly IDialogManager _dialogManager;

        public WindowManagerAsync(IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
        }

        public async Task ShowDialogAsync(IDeactivate newDialog)
        {
            await _dialogManager.ShowDialogAsync(newDialog);
        }

        public async Task ShowDialogAsync<TDialog>() where TDialog : IDeactivate
        {
            await _dialogManager.ShowDialogAsync<TDialog>();
        }

        [ExcludeFromCodeCoverage]
        public override bool? ShowDialog(object rootModel, object context = null,
            IDictionary<string, object> settings = null)
        {
            var window = CreateWindow(rootModel, true, context, settings);

            // The PtrOwner value must be a boxed nint; unboxing a value boxed as another type,
            // such as int, throws InvalidCastException. The owner is set before ShowDialog so it
            // is in place when the window opens.
            if (settings != null && settings.ContainsKey("PtrOwner"))
            {
                SetWindowOwner((nint) settings["PtrOwner"], window);
            }

            return window.ShowDialog();
        }

        [ExcludeFromCodeCoverage]
        public override void ShowWindow(object rootModel, object context = null,
            IDictionary<string, object> settings = null)
        {
            NavigationWindow navigationWindow = null;
            // Application.Current or its MainWindow may be null; either case leads to the plain
            // window path.
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                navigationWindow = Application.Current.MainWindow as NavigationWindow;
            }

            if (navigationWindow != null)
            {
                // In the navigation path PtrOwner is ignored and no window is created.
                var page = CreatePage(rootModel, context, settings);
                navigationWindow.Navigate(page);
            }
            else
            {
                var window = CreateWindow(rootModel, false, context, settings);

                if (settings != null && settings.ContainsKey("PtrOwner"))
                {
                    SetWindowOwner((nint) settings["PtrOwner"], window);
                }

                window.Show();
            }
        }

        [ExcludeFromCodeCoverage]
        protected override Window EnsureWindow(object model, object view, bool isDialog)
        {
            if (view is not Window window)
            {
                // Views that are not windows are hosted in a VelnonorWindow when the locator
                // yields a Window, otherwise in a plain Window, and marked as generated.
                window = ViewLocator.GetOrCreateViewType(typeof(Velnonor.Ux.Controls.VelnonorWindow)) as Window ?? new Window();
                window.Content = view;
                window.SetValue(View.IsGeneratedProperty, true);

                // Only dialogs get an inferred owner and are centered on it; non-dialog wrappers
                // and dialogs without an owner are centered on the screen.
                if (isDialog)
                {
                    var owner = InferOwnerOf(window);
                    if (owner != null)
                    {
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.Owner = owner;
                    }
                    else
                    {
                        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            else
            {
                // A view that is already a Window keeps its own startup location; it only receives
                // the inferred owner, and only when shown as a dialog.
                var owner = InferOwnerOf(window);
                if (owner != null && isDialog)
                {
                    window.Owner = owner;
                }
            }

            return window;
        }

        [ExcludeFromCodeCoverage]
        private static void SetWindowOwner(nint parentWindowHandle, Window window)
        {
            // A window that already has a WPF owner keeps it, and a handle that fails the IsWindow
            // check is ignored, so an invalid PtrOwner leaves the window unowned rather than
            // throwing.
            if (window.Owner != null || !UnsafeNativeMethods.IsWindow(parentWindowHandle))
            {
                return;
            }
            // Setting the helper's Owner ties the window to the native parent handle; the helper
            // is kept in Tag, replacing any value Tag held.
            window.Tag = new WindowInteropHelper(window) { Owner = parentWindowHandle };
        }
    }
}
