/*
 * Exposes the restart controller's closing flag, title and message as the visibility and texts of
 * a blocking message, using the controller's own property instances.
 */
using InTouch.App.Services.Shell.AutoUpdate;
using Reactive.Bindings;

namespace InTouch.App.ViewModels;

public class ShutdownViewModel : IBlockingMessageViewModel
{
	public ShutdownViewModel(IRestartController restartController)
	{
		IsVisible = restartController.Closing;
		Title = restartController.Title;
		Message = restartController.Message;
	}

	public ReactiveProperty<string>? Title { get; protected set; }
	public ReactiveProperty<string>? Message { get; protected set; }
	public ReadOnlyReactiveProperty<bool> IsVisible { get; protected set; }
}
