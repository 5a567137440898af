/*
 * Root view model for the main window. It resolves the window title and the tooltips for the
 * caption buttons through the translation service. It hosts the current content, which the
 * constructor sets once to a wizard view model built from the same injected services.
 */
using Velnonor.Logging;
using InTouch.Client.Clients.Catalog;
using InTouch.FullUninstallerApp.Components;
using InTouch.FullUninstallerApp.Services;
using InTouch.IPC.Publisher;
using InTouch.IPC.Publisher.Abstractions;
using StructureMap;

namespace InTouch.FullUninstallerApp.ViewModels
{
    public class MainWindowViewModel : PropertyChangedBase
    {
        public Translation AppTitle { get; }

        public Translation MinimizeTooltip { get; }

        public Translation CloseTooltip { get; }

        private object _contentViewModel;

        public object ContentViewModel
        {
            get => _contentViewModel;
            set
            {
                _contentViewModel = value;
                // Raising the change lets a bound view swap the displayed content whenever a new
                // view model is assigned.
                NotifyOfPropertyChange();
            }
        }
        
        public MainWindowViewModel(ITranslationService translator, IUninstallSession uninstallSession, ICatalogClient catalogClient, ILogger logger, IMessagePublisher messagePublisher)
        {
            AppTitle = translator.GetResource("AppTitle");
            CloseTooltip = translator.GetResource("Window_CloseButton_Tooltip");
            MinimizeTooltip = translator.GetResource("Window_MinimizeButton_Tooltip");
            // Every injected service is passed on, so the wizard and the pages it creates share
            // the same session, catalog client, logger and publisher.
            ContentViewModel = new WizardViewModel(translator, uninstallSession, catalogClient, logger, messagePublisher);
        }
    }
}
