/*
 * Wizard page that asks the user to confirm the uninstall and lists the installed applications. On
 * activation it marks itself as loading and builds the list off the UI thread. It first asks the
 * catalog client for staged applications; if that returns null or nothing, it falls back to the
 * subdirectory names of the applications installation folder. Loading is cleared when the work
 * ends. Closing this page records a Canceled finish status.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using InTouch.Client.Clients.Catalog;
using InTouch.Conventions;
using InTouch.FullUninstallerApp.Components;
using InTouch.FullUninstallerApp.Services;

namespace InTouch.FullUninstallerApp.ViewModels
{
    public class UninstallConfirmationViewModel : WizardPage
    {
        private readonly ICatalogClient _inTouchCatalogClient;

        private IReadOnlyCollection<string> _installedApplication;
        
        public IReadOnlyCollection<string> InstalledApplication
        {
            get => _installedApplication;
            set
            {
                _installedApplication = value;
                NotifyOfPropertyChange();
                // AnyAppInstalled is computed from this list, so it has to be announced again
                // whenever the list changes.
                NotifyOfPropertyChange(nameof(AnyAppInstalled));
            }
        }
       
        public bool AnyAppInstalled
        {
            get
            {
                if (InstalledApplication is null)
                {
                    return false;
                }
                // The service's own short name does not count. For example, {ShortName} gives
                // false, while {ShortName, "X"} gives true.
                return InstalledApplication.Any(app => !app.Equals(InTouchService.ShortName));
            }
        }
        
        public Translation UninstallConfirmationMessageText { get;  } 
        
        public Translation UninstallConfirmationMessageListText { get;} 
          
        
        public UninstallConfirmationViewModel(ITranslationService translator, ICatalogClient inTouchCatalogClient) : base(translator)
        {
            _inTouchCatalogClient = inTouchCatalogClient;
            CanGoNext = true;
            CanExit = true;
            ExitText = translator.GetResource("WizardPage_CancelText");
            GoNextText = translator.GetResource("UninstallationConfirmation_NextText");
            UninstallConfirmationMessageText = translator.GetResource("Uninstall_Confirmation_Message");
            UninstallConfirmationMessageListText = translator.GetResource("Uninstall_Confirmation_MessageList");
        }

        public override void OnActivate()
        {
            base.OnActivate();
            IsLoading = true;
            // The continuation runs whether the lookup succeeds or faults, so loading is always
            // ended by LoadInstalledApplications.
            Task.Run(GetInstalledApplications)
                .ContinueWith(LoadInstalledApplications);
        }

        private void LoadInstalledApplications(Task<IReadOnlyCollection<string>> installedApplicationsResultTask)
        {
            try
            {
                // Result rethrows a faulted lookup as an AggregateException, so the finally block
                // is what guarantees that IsLoading returns to false.
                InstalledApplication = installedApplicationsResultTask.Result;
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task<IReadOnlyCollection<string>> GetInstalledApplications()
        {
            var installedApplicationsResult = await FirstStrategyToGetInstalledApplications();
            // An empty catalog answer is treated like a missing one, so the folder scan is also
            // used when the catalog reports no staged applications.
            if (installedApplicationsResult is null || !installedApplicationsResult.Any())
            {
                installedApplicationsResult = SecondStrategyToGetInstalledApplications();
            }
            return installedApplicationsResult;
        }

        private static IReadOnlyCollection<string> SecondStrategyToGetInstalledApplications()
        {
            var appFolder = new DirectoryInfo(InTouchEnvironment.AppsInstallationFolder);
            
            if(appFolder.Exists){
                // Each direct subdirectory name counts as one installed application. Files in the
                // folder are ignored.
                var installedApplicationsList = appFolder.GetDirectories("*")
                    .Select(p => p.Name)
                    .ToList();
                
                return installedApplicationsList;
            }
            else
            {
                // Without the folder, only the service short name is reported, which makes
                // AnyAppInstalled false.
                return new[]{InTouchService.ShortName};
            } 
        }
        
        
        private async Task<IReadOnlyCollection<string>> FirstStrategyToGetInstalledApplications() =>
            await _inTouchCatalogClient.GetStagedApplications();

        public override void OnClose()
        {
            base.OnClose();
            // Closing from the confirmation step means the uninstall never ran, so Canceled is the
            // status recorded.
            ExecutionResult.SetFinishStatus(UninstallFinishStatus.Canceled);
        }
    }
}
