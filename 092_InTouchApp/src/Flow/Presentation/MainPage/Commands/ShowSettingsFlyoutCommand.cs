/*
 * Command that carries one SettingsViewModel, fixed at construction, for whoever handles it.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.App.ViewModels;

namespace InTouch.App.Flow.Presentation.MainPage.Commands;

public class ShowSettingsFlyoutCommand : Command
{
    public SettingsViewModel ViewModel { get; }

    public ShowSettingsFlyoutCommand(SettingsViewModel viewModel)
    {
        ViewModel = viewModel;
    }
}
