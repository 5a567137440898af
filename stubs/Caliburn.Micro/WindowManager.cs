// Stand-in for Caliburn.Micro 3.x IWindowManager/WindowManager and its view location: the view
// of "XViewModel" is the type "XView" in the same assembly, a Window shown with the model as
// DataContext. Buttons named after a model method call it when clicked.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        void ShowWindow(object rootModel, object context = null);
    }

    public class WindowManager : IWindowManager
    {
        public virtual void ShowWindow(object rootModel, object context = null)
        {
            var window = (Window)LocateViewFor(rootModel);
            window.DataContext = rootModel;
            BindActions(window, rootModel);

            if (rootModel is Screen screen)
            {
                screen.AttachView(window);
                window.Loaded += (sender, args) => screen.Activate();
                window.Closed += (sender, args) => screen.Deactivate(true);
            }

            window.Show();
        }

        private static object LocateViewFor(object model)
        {
            var modelType = model.GetType();
            var viewName = modelType.FullName.Replace("ViewModel", "View");
            var viewType = modelType.Assembly.GetType(viewName)
                           ?? throw new InvalidOperationException($"Cannot find view for {modelType}.");
            return Activator.CreateInstance(viewType);
        }

        private static void BindActions(DependencyObject element, object model)
        {
            if (element is Button button && !string.IsNullOrEmpty(button.Name))
            {
                var method = model.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == button.Name && x.GetParameters().Length == 0);
                if (method != null)
                {
                    button.Click += (sender, args) => method.Invoke(model, null);
                }
            }

            foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
            {
                BindActions(child, model);
            }
        }
    }
}
