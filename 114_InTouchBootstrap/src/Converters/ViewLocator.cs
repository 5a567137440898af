/*
 * Chooses a WPF data template for a view model at runtime by deriving the view's type name from
 * the view model's full type name and building a DataTemplate from XAML text. SelectTemplate works
 * out the view type and passes both types to Create, which maps two XAML prefixes to their
 * namespaces and assemblies and parses a fresh template on every call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace InTouch.Bootstrap.Converters
{
    public class ViewLocator : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object viewModel, DependencyObject container)
        {
            if (viewModel == null)
            {
                // A null view model throws at once instead of yielding no template.
                throw new NullReferenceException(nameof(viewModel));
            }

            var viewModelType = viewModel.GetType();

            if (string.IsNullOrEmpty(viewModelType.FullName))
            {
                throw new NullReferenceException($"Failed to calculate FullName for {viewModelType}");
            }

            // Every occurrence of "Model" is removed, namespace included, so
            // "App.ViewModels.HomeViewModel" becomes "App.Views.HomeView".
            var viewTypeName = viewModelType.FullName.Replace("Model", string.Empty);
            // With a bare name and no assembly, Type.GetType searches only the calling assembly
            // and the core library, and returns null when nothing matches.
            Type viewType = Type.GetType(viewTypeName);

            return Create(viewType, viewModelType);
        }

        public DataTemplate Create(Type viewType, Type viewModelType)
        {
            // The view element is resolved through its own prefix, so it is looked up in
            // the view's namespace and assembly. Width follows the enclosing UserControl's
            // ActualWidth. Each view gets its own TranslateTransform.
            string xaml =
                $@"<DataTemplate DataType=""{{ x:Type pageViewModels:{viewModelType.Name}}}"">
                    <pageViews:{viewType.Name} DataContext = ""{{ Binding}}""
                                                   Width =""{{Binding RelativeSource={{RelativeSource FindAncestor, AncestorType=UserControl}},Path=ActualWidth}}"" >
                        <pageViews:{viewType.Name}.RenderTransform>
                            <TranslateTransform />
                        </pageViews:{viewType.Name}.RenderTransform>
                    </pageViews:{viewType.Name}>
                </DataTemplate>";

            // The mapper starts with no assemblies; the two processing instructions below supply
            // the only custom lookups.
            ParserContext pc = new ParserContext()
            {
                XamlTypeMapper = new XamlTypeMapper(new string[0])
            };

            pc.XamlTypeMapper.AddMappingProcessingInstruction("pageViewModels", viewModelType.Namespace, viewModelType.Assembly.FullName);
            pc.XamlTypeMapper.AddMappingProcessingInstruction("pageViews", viewType.Namespace, viewType.Assembly.FullName);
            // The default namespace lets DataTemplate and TranslateTransform resolve, and the "x"
            // prefix serves the x:Type markup extension.
            pc.XmlnsDictionary.Add(string.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            pc.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            // The prefixes are mapping keys only, tied to the processing instructions above, not
            // real namespace URIs.
            pc.XmlnsDictionary.Add("pageViewModels", "pageViewModels");
            pc.XmlnsDictionary.Add("pageViews", "pageViews");

            // The template is parsed anew on each call, so templates are never shared between
            // selections.
            var dataTemplate = (DataTemplate)XamlReader.Parse(xaml, pc);

            return dataTemplate;
        }
    }
}
