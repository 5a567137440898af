/*
 * Picks a view for a view model by deriving the view type's name from the view-model type's name,
 * then building a DataTemplate for the pair from a XAML string at runtime.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace InTouch.FullUninstallerApp.Converters
{
    public class ViewLocator : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object viewModel, DependencyObject container)
        {
            if (viewModel == null)
            {
                return null;
            }

            var viewModelType = viewModel.GetType();

            if (string.IsNullOrEmpty(viewModelType.FullName))
            {
                throw new NullReferenceException($"Failed to calculate {nameof(viewModelType.FullName)} for {viewModelType}");
            }

            // Removes every occurrence of "Model" in the full name, so a type such as
            // App.ViewModels.UninstallViewModel maps to App.Views.UninstallView.
            var viewTypeFullName = viewModelType.FullName.Replace("Model", string.Empty);
            // Type.GetType with a name that has no assembly qualifier searches only the calling
            // assembly and the core library, and returns null when nothing matches.
            var viewType = Type.GetType(viewTypeFullName);

            return Create(viewType, viewModelType);
        }

        public DataTemplate Create(Type viewType, Type viewModelType)
        {
            if (viewModelType == null)
            {
                throw new NullReferenceException(nameof(viewModelType));
            }

            // The view gets the view model as its DataContext, its Width follows the ActualWidth
            // of the nearest ancestor UserControl, and a TranslateTransform is attached as its
            // RenderTransform.
            var template = $@"<DataTemplate DataType=""{{ x:Type pageViewModels:{viewModelType?.Name}}}"">
                    <pageViews:{viewType?.Name} DataContext = ""{{ Binding}}""
                                                   Width =""{{Binding RelativeSource={{RelativeSource FindAncestor, AncestorType=UserControl}},Path=ActualWidth}}"" >
                        <pageViews:{viewType?.Name}.RenderTransform>
                            <TranslateTransform />
                        </pageViews:{viewType?.Name}.RenderTransform>
                    </pageViews:{viewType?.Name}>
                </DataTemplate>";

            // An empty XamlTypeMapper plus explicit mapping instructions let the parser resolve
            // the pageViewModels and pageViews prefixes to the CLR namespaces and assemblies of
            // the two given types.
            var xamlParserContext = new ParserContext { XamlTypeMapper = new XamlTypeMapper(Array.Empty<string>()) };
            xamlParserContext.XamlTypeMapper.AddMappingProcessingInstruction(
                "pageViewModels",
                viewModelType!.Namespace,
                viewModelType.Assembly.FullName);

            xamlParserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            xamlParserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            xamlParserContext.XmlnsDictionary.Add("pageViewModels", "pageViewModels");

            xamlParserContext.XamlTypeMapper.AddMappingProcessingInstruction("pageViews", viewType!.Namespace, viewType.Assembly.FullName);
            xamlParserContext.XmlnsDictionary.Add("pageViews", "pageViews");

            return (DataTemplate)XamlReader.Parse(template, xamlParserContext);
        }
    }
}
