/*
 * Runs a prompt as a dialog whose outcome ends up in Result. The constructor turns the prompt's
 * option set into buttons, each with a command that stores its option and closes the dialog, and
 * also picks the default command and a title. Each activation may start a one-second timer that
 * counts the close delay down and then runs the default command. It also registers a callback that
 * aborts the dialog when the caller's token is cancelled. Dispose releases the registration and
 * detaches and stops the timer, so neither can close the dialog afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using InTouch.App.Commands;
using InTouch.App.Prompts;
using Resources = InTouch.App.Properties.Resources;

namespace InTouch.App.ViewModels;

internal sealed class PromptViewModel : DialogViewModel
{
	private readonly CancellationToken _close;
	private bool _disposed;
	/// <summary>
	/// Stays null when the delay is zero, and again after Dispose.
	/// </summary>
	private DispatcherTimer? _closeTimer;
	/// <summary>
	/// Starts as the default registration, whose Dispose does nothing, so the first activation and
	/// an early Dispose can both dispose it.
	/// </summary>
	private CancellationTokenRegistration _closeRegistration;

	public PromptViewModel(Prompt prompt, TimeSpan autoCloseDelay, CancellationToken close) : base(prompt.Window)
	{
		_close = close;
		CloseDelay = autoCloseDelay.TotalSeconds;
		Message = prompt.Message!;
		Buttons = BuildButtons(prompt);
		PromptType = prompt.Type;
		// SingleOrDefault gives null when no button is marked default and throws if more than one
		// is.
		DefaultCommand = Buttons.SingleOrDefault(button => button.IsDefault)?.Command;
		// A null or empty title falls back to a localized title for the prompt type.
		DisplayName = string.IsNullOrEmpty(prompt.Title) ? GetPromptTitle(PromptType) : prompt.Title;
		// Abort need not be one of the buttons; this is the command a cancelled token runs.
		AbortCommand = new ActionCommand(() =>
		{
			OnCommand(PromptOption.Abort);
		});
		AddOnActivate(Window_OnActivatedAsync);
	}

	internal string DisplayName { get; private set; }
	public string Message { get; }
	public IEnumerable<IButtonViewModel> Buttons { get; }
	public PromptType PromptType { get; }
	public PromptOption Result { get; private set; }
	/// <summary>
	/// Seconds left before auto-accept, starting at the full TotalSeconds with fractions kept.
	/// </summary>
	private double CloseDelay { get; set; }
	private ICommand? DefaultCommand { get; }
	private ICommand AbortCommand { get; }

	private void OnCommand(PromptOption promptOption)
	{
		Result = promptOption;
		TryClose(true);
	}

	/// <summary>
	/// Counts CloseDelay down by one second per tick; auto-accept fires once it is zero or
	/// negative.
	/// </summary>
	private void OnCloseTimerTick(object? sender, EventArgs e)
	{
		// Example: a delay of 2.5 s goes 1.5, 0.5, -0.5, so the default command runs on the third
		// tick.
		CloseDelay--;
		if (CloseDelay <= 0)
		{
			AutoAcceptDefaultOption();
		}
	}

	private void InitializeAutoClose()
	{
		// Epsilon comparison treats exactly zero seconds as "no auto-close"; negative delays still
		// create a timer. A later activation keeps the running timer.
		if (Math.Abs(CloseDelay) < double.Epsilon || _closeTimer != null)
			return;

		// The timer is created on the UI dispatcher (activation handlers run on the thread pool),
		// hooked up and started here.
		_closeTimer = new DispatcherTimer(DispatcherPriority.Normal, System.Windows.Application.Current.Dispatcher) {Interval = TimeSpan.FromSeconds(1)};
		// Dispose removes this handler again before stopping the timer.
		_closeTimer.Tick += OnCloseTimerTick;
		_closeTimer.Start();
	}

	/// <summary>
	/// Runs on every activation. The earlier registration is disposed first, so only one callback
	/// stays on the token. If the token is already cancelled, Register invokes the callback at once
	/// on this thread.
	/// </summary>
	private void InitializeCancellationTokenListener()
	{
		// Registers a callback on the token; the Abort runs on the thread that cancels it.
		_closeRegistration.Dispose();
		_closeRegistration = _close.Register(() =>
		{
			AbortCommand.Execute(null);
		});
	}

	private void AutoAcceptDefaultOption()
	{
		DefaultCommand!.Execute(null);
	}

	/// <summary>
	/// Activation can happen more than once, and both helpers tolerate repeats.
	/// </summary>
	private void Window_OnActivatedAsync(object? sender, EventArgs e)
	{
		InitializeAutoClose();
		InitializeCancellationTokenListener();
	}

	/// <summary>
	/// The order inside each array is the order of Buttons. An option set not listed here throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private IEnumerable<IButtonViewModel> BuildButtons(Prompt prompt)
	{
		return prompt.Options switch
		{
			PromptOptionSet.AbortRetryIgnore =>
			[
				BuildButtonViewModel(PromptOption.Abort, prompt),
				BuildButtonViewModel(PromptOption.Retry, prompt),
				BuildButtonViewModel(PromptOption.Ignore, prompt)
			],
			PromptOptionSet.Ok =>
			[
				BuildButtonViewModel(PromptOption.Ok, prompt)
			],
			PromptOptionSet.OkCancel =>
			[
				BuildButtonViewModel(PromptOption.Ok, prompt),
				BuildButtonViewModel(PromptOption.Cancel, prompt)
			],
			PromptOptionSet.RetryCancel =>
			[
				BuildButtonViewModel(PromptOption.Retry, prompt),
				BuildButtonViewModel(PromptOption.Cancel, prompt)
			],
			PromptOptionSet.RetryClose =>
			[
				BuildButtonViewModel(PromptOption.Retry, prompt),
				BuildButtonViewModel(PromptOption.Close, prompt)
			],
			PromptOptionSet.YesNo =>
			[
				BuildButtonViewModel(PromptOption.Yes, prompt),
				BuildButtonViewModel(PromptOption.No, prompt)
			],
			PromptOptionSet.YesNoCancel =>
			[
				BuildButtonViewModel(PromptOption.Yes, prompt),
				BuildButtonViewModel(PromptOption.No, prompt),
				BuildButtonViewModel(PromptOption.Cancel, prompt)
			],
			PromptOptionSet.ApplyContinueCancel =>
			[
				BuildButtonViewModel(PromptOption.Apply, prompt),
				BuildButtonViewModel(PromptOption.Continue, prompt),
				BuildButtonViewModel(PromptOption.Cancel, prompt)
			],
			PromptOptionSet.YesNoRetry =>
			[
				BuildButtonViewModel(PromptOption.Yes, prompt),
				BuildButtonViewModel(PromptOption.No, prompt),
				BuildButtonViewModel(PromptOption.Retry, prompt)
			],
			_ => throw new ArgumentOutOfRangeException(nameof(prompt.Options))
		};
	}

	private ButtonViewModel BuildButtonViewModel(PromptOption promptOption, Prompt prompt)
	{
		var id = GetPromptOptionAutomationId(promptOption);
		var content = GetPromptOptionContent(promptOption);
		var command = GetPromptActionCommand(promptOption);
		// A null access-control list means no option needs user authorization.
		var isUserAuthRequired = prompt.UserAccessControlOptions?.Contains(promptOption) ?? false;

		return new ButtonViewModel(id, content, command, isUserAuthRequired, prompt.DefaultOption == promptOption);
	}

	private static string GetPromptOptionAutomationId(PromptOption promptOption)
	{
		// Only underlying values 0 through 9 pass, and the member name becomes the automation id;
		// other values throw.
		if ((int) promptOption is >= 0 and <= 9)
			return promptOption.ToString();

		throw new ArgumentOutOfRangeException(nameof(promptOption), promptOption, null);
	}

	private static string GetPromptOptionContent(PromptOption promptOption)
	{
		return promptOption switch
		{
			PromptOption.Abort => Resources.Prompt_Abort,
			PromptOption.Cancel => Resources.Prompt_Cancel,
			PromptOption.Close => Resources.Prompt_Close,
			PromptOption.Ignore => Resources.Prompt_Ignore,
			PromptOption.No => Resources.Prompt_No,
			PromptOption.Ok => Resources.Prompt_Ok,
			PromptOption.Retry => Resources.Prompt_Retry,
			PromptOption.Yes => Resources.Prompt_Yes,
			PromptOption.Apply => Resources.Prompt_Apply,
			PromptOption.Continue => Resources.Prompt_Continue,
			_ => throw new ArgumentOutOfRangeException(nameof(promptOption), promptOption, null)
		};
	}

	/// <summary>
	/// Each command captures its own option, so pressing that button stores the option in Result
	/// and then closes with true.
	/// </summary>
	private ICommand GetPromptActionCommand(PromptOption promptOption)
	{
		return new ActionCommand(() =>
		{
			OnCommand(promptOption);
		});
	}

	private static string GetPromptTitle(PromptType promptType)
	{
		return promptType switch
		{
			PromptType.Information => Resources.Prompt_Information,
			PromptType.Error => Resources.Prompt_Error,
			PromptType.Warning => Resources.Prompt_Warning,
			PromptType.Success => Resources.Prompt_Success,
			PromptType.Question => Resources.Prompt_Question,
			_ => throw new ArgumentOutOfRangeException(nameof(promptType), promptType, null)
		};
	}

	public override void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// The flag turns repeat calls into no-ops. Base disposal comes first, then the token
	/// registration is released so a later cancellation no longer aborts, and the timer is
	/// detached, stopped and dropped.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (_disposed) return;

		if (disposing)
		{
			base.Dispose();
			_closeRegistration.Dispose();

			if (_closeTimer != null)
			{
				_closeTimer.Tick -= OnCloseTimerTick;
				_closeTimer.Stop();
				_closeTimer = null;
			}
		}

		_disposed = true;
	}
}
