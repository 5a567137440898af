// Stand-in for Caliburn.Micro 3.x ViewLocator, ViewModelBinder and View: the view of
// "…ViewModels.XViewModel" is the type "…Views.XView" (with a context C: "…Views.XCView") in the
// assemblies of AssemblySource; binding sets the DataContext, attaches the view to the model and
// calls the model's method named like a clicked button; a content control shows the view of the
// model it is given (View.Model), or of the model's property it is named after.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        /// <summary>
        /// Caliburn.Micro derives view names through configurable regex rules covering more
        /// layouts; here only the .ViewModels. to .Views. swap and the ViewModel suffix are
        /// handled.
        /// </summary>
        public static Func<Type, DependencyObject, object, Type> LocateTypeForModelType = (modelType, displayLocation, context) =>
        {
            var name = modelType.FullName;
            if (name == null)
            {
                return null;
            }

            var genericMark = name.IndexOf('`');
            if (genericMark >= 0)
            {
                name = name.Substring(0, genericMark);
            }

            var baseName = name.Replace(".ViewModels.", ".Views.");
            baseName = baseName.EndsWith("ViewModel") ? baseName.Substring(0, baseName.Length - "ViewModel".Length) : baseName;
            var viewName = baseName + (context as string ?? string.Empty) + "View";

            return AssemblySource.Instance.Concat(new[] { modelType.Assembly }).Distinct()
                .Select(x => x.GetType(viewName))
                .FirstOrDefault(x => x != null);
        };

        /// <summary>
        /// No view registered in IoC is consulted here; Caliburn.Micro's GetOrCreateViewType first
        /// takes one from IoC.GetAllInstances before creating the type.
        /// </summary>
        public static Func<Type, UIElement> GetOrCreateViewType = viewType =>
        {
            if (viewType.IsInterface || viewType.IsAbstract || !typeof(UIElement).IsAssignableFrom(viewType))
            {
                return new TextBlock { Text = $"Cannot create {viewType}." };
            }

            return (UIElement)Activator.CreateInstance(viewType);
        };

        public static Func<Type, DependencyObject, object, UIElement> LocateForModelType = (modelType, displayLocation, context) =>
        {
            var viewType = LocateTypeForModelType(modelType, displayLocation, context);
            return viewType == null
                ? new TextBlock { Text = $"Cannot find view for {modelType}." }
                : GetOrCreateViewType(viewType);
        };

        public static Func<object, DependencyObject, object, UIElement> LocateForModel = (model, displayLocation, context) =>
        {
            if (model is IViewAware viewAware && viewAware.GetView(context) is UIElement view && !(view is Window window && !window.IsLoaded && window.IsVisible))
            {
                return view;
            }

            return LocateForModelType(model.GetType(), displayLocation, context);
        };
    }

    public static class ViewModelBinder
    {
        /// <summary>
        /// Only named content controls and buttons are bound here; Caliburn.Micro's binder also
        /// binds named properties to other controls by its conventions, such as a TextBox's Text.
        /// </summary>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
            }

            (viewModel as IViewAware)?.AttachView(view, context);
            BindActions(view, viewModel);
        }

        private static void BindActions(DependencyObject element, object model)
        {
            if (element is ContentControl host && !(element is Button) && !string.IsNullOrEmpty(host.Name)
                && BindingOperations.GetBinding(host, View.ModelProperty) == null
                && model.GetType().GetProperty(host.Name) != null)
            {
                BindingOperations.SetBinding(host, View.ModelProperty, new Binding(host.Name));
                return;
            }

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

    public static class View
    {
        /// <summary>
        /// Marks a window the window manager created around a view.
        /// </summary>
        public static readonly DependencyProperty IsGeneratedProperty =
            DependencyProperty.RegisterAttached("IsGenerated", typeof(bool), typeof(View), new PropertyMetadata(false));

        /// <summary>
        /// The model whose view a content control shows; the view is located and bound to it.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ContentControl host))
            {
                return;
            }

            if (e.NewValue == null)
            {
                host.Content = null;
                return;
            }

            var view = ViewLocator.LocateForModel(e.NewValue, d, null);
            ViewModelBinder.Bind(e.NewValue, view, null);
            host.Content = view;
        }
    }
}
