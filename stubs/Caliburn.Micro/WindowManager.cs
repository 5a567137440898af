// Stand-in for Caliburn.Micro 3.x IWindowManager/WindowManager: locates and binds the view of a
// model, wraps a view that is no window in one, shows it (as a dialog or window, or as a page of
// a navigation window), activates the model on show and deactivates (closes) it on close.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, true, context, settings).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            // Always opens a window; Caliburn.Micro instead navigates a NavigationWindow main
            // window to a page made by CreatePage.
            CreateWindow(rootModel, false, context, settings).Show();
        }

        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = EnsureWindow(rootModel, ViewLocator.LocateForModel(rootModel, null, context), isDialog);
            ViewModelBinder.Bind(rootModel, view, context);

            // Binds the title even over a Title the view already sets, while Caliburn.Micro binds
            // only an empty Title.
            if (rootModel is IHaveDisplayName && BindingOperations.GetBinding(view, Window.TitleProperty) == null)
            {
                view.SetBinding(Window.TitleProperty, new Binding(nameof(IHaveDisplayName.DisplayName)) { Mode = BindingMode.TwoWay });
            }

            ApplySettings(view, settings);

            if (rootModel is IActivate activatable)
            {
                activatable.Activate();
            }

            var closing = false;
            view.Closing += (sender, args) =>
            {
                if (closing || !(rootModel is IGuardClose guard))
                {
                    return;
                }

                var canClose = true;
                // A CanClose answer given after CanClose returns is lost here; Caliburn.Micro
                // cancels, then closes the window once that answer allows it.
                guard.CanClose(result => canClose = result);
                args.Cancel = !canClose;
            };
            // Closing the model does not close the window here, as it does in Caliburn.Micro.
            view.Closed += (sender, args) =>
            {
                closing = true;
                (rootModel as IDeactivate)?.Deactivate(true);
            };

            return view;
        }

        protected virtual Page CreatePage(object rootModel, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, context);
            var page = view as Page ?? new Page { Content = view };
            ViewModelBinder.Bind(rootModel, page, context);
            ApplySettings(page, settings);
            (rootModel as IActivate)?.Activate();
            return page;
        }

        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            if (view is Window window)
            {
                var owner = InferOwnerOf(window);
                if (owner != null && isDialog)
                {
                    window.Owner = owner;
                }

                return window;
            }

            window = new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            window.SetValue(View.IsGeneratedProperty, true);
            var inferredOwner = InferOwnerOf(window);
            if (inferredOwner != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = inferredOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return window;
        }

        /// <summary>
        /// The application's active window, or its main window; never the window itself.
        /// </summary>
        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            // Takes MainWindow even if it was never shown; Caliburn.Micro takes it only once it
            // has a presentation source.
            var active = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) ?? application.MainWindow;
            return active == window ? null : active;
        }

        private static void ApplySettings(object target, IDictionary<string, object> settings)
        {
            if (settings == null)
            {
                return;
            }

            var type = target.GetType();
            foreach (var pair in settings)
            {
                type.GetProperty(pair.Key)?.SetValue(target, pair.Value);
            }
        }
    }
}
