using Caliburn.Micro;
using GarroDex.Presentation.Services;

namespace GarroDex.Presentation.ViewModels
{
    /// <summary>
    /// The shell window: the navigation stack of screens, with the dialogs, prompts and busy
    /// indicator over it. It closes when the last screen closes.
    /// </summary>
    public class MainViewModel : Screen, IShell
    {
        public MainViewModel(INavigationService navigation, IDialogManager dialogManager, IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService)
        {
            Navigation = navigation;
            DialogManager = dialogManager;
            PromptManager = promptManager;
            BusyIndicatorService = busyIndicatorService;
            Navigation.Deactivated += (sender, args) =>
            {
                if (args.WasClosed && IsActive)
                {
                    TryClose();
                }
            };
        }

        public INavigationService Navigation { get; }

        public IDialogManager DialogManager { get; }

        public IPromptManager PromptManager { get; }

        public IBusyIndicatorService BusyIndicatorService { get; }

        protected override void OnActivate()
        {
            ScreenExtensions.TryActivate(Navigation);
        }

        protected override void OnDeactivate(bool close)
        {
            ScreenExtensions.TryDeactivate(Navigation, close);
        }
    }
}
