/*
 * Hosts a consent control obtained from the GDPR client as a wizard page, and wires the wizard's
 * Next and Previous buttons to that control's own submit and cancel commands. Start builds the
 * list of apps and asks the client for the control and its commands on the UI dispatcher, blocking
 * until the task finishes. Watching the submit command's CanExecuteChanged marks the page complete
 * once submission becomes possible. The OnFinish callback then unhooks that watcher and stores the
 * chosen result in GDPR management.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GDPR.Ux;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
	public class GDPRViewModel : WizardPage
	{
		private readonly IGDPRClient _gdprClient;
		private readonly IInstallSession _installSession;
		private readonly IGDPRManagement _gdprManagement;

		private ContentControl _gdprContent;
		private ICommand _submitCommand;
		private ICommand _cancelCommand;

		public override bool CanCancel => false;
		/// <summary>
		/// _submitCommand is only assigned inside Start, so Next must not be pressed before Start
		/// has run.
		/// </summary>
		public override Action GoNext => () => _submitCommand.Execute(null);
		public override bool ShowNextButton => true;

		public override bool CanGoPrevious { get; }

		/// <summary>
		/// Previous also uses a command from Start, so it has the same ordering requirement as
		/// Next.
		/// </summary>
		public override Action GoPrevious => () => _cancelCommand.Execute(null);

		public ContentControl GDPRContent
		{
			get => _gdprContent;
			set
			{
				_gdprContent = value;
				NotifyOfPropertyChange(null);
			}
		}

		public GDPRViewModel
		(
			ITranslationService translator,
			IGDPRClient gdprClient,
			IInstallSession installSession,
			IGDPRManagement gdprManagement,
			bool canGoPrevious
		) : base(translator)
		{
			_gdprClient = gdprClient;
			_installSession = installSession;
			_gdprManagement = gdprManagement;

			NextText = translator.GetResource("GDPRViewModel_NextText_Submit");
			CanGoPrevious = canGoPrevious;
		}

		public override void Start()
		{
			base.Start();

			// Completion is cleared on every Start, so a revisited page is only complete again
			// once the newly obtained submit command becomes executable.
			ResetCompletion();

			// "InTouch" always comes first, so a bundle with selected apps A and B yields
			// ["InTouch", "A", "B"].
			var apps = new List<string> { "InTouch" };

			if (_installSession.Bundle.IsDefined)
			{
				apps.AddRange(_installSession.BundleSelectedApps);
			}

			// Invoke runs synchronously. If Dispatcher is null nothing runs and both commands stay
			// null.
			Application.Current.Dispatcher?.Invoke(() =>
			{
				// .Result blocks the dispatcher thread until the client's task completes.
				var (gdprCommonControl, submitCommand, cancelCommand) = _gdprClient.GetEditControl
				(
					new GDPRUcxPayload(apps.ToArray(), ""),
					OnFinish
				).Result;

				GDPRContent = gdprCommonControl;
				_submitCommand = submitCommand;
				_cancelCommand = cancelCommand;

				_submitCommand.CanExecuteChanged += SubmitCommandCanExecuteChanged;
			});
		}

		private void SubmitCommandCanExecuteChanged(object sender, EventArgs e)
		{
			// Returns early if the page can already go next, or if submission is still not
			// possible.
			if (CanGoNext || !_submitCommand.CanExecute(null))
			{
				return;
			}

			NotifyCompletion();
			// Makes WPF re-query CanExecute so that bound buttons pick up the new completion
			// state.
			CommandManager.InvalidateRequerySuggested();
		}

		private void OnFinish(GDPRResult result)
		{
			// Detaching first means later CanExecuteChanged events from the finished control no
			// longer affect this page.
			_submitCommand.CanExecuteChanged -= SubmitCommandCanExecuteChanged;

			_gdprManagement.GDPRSelectedOption = result;
		}
	}
}
