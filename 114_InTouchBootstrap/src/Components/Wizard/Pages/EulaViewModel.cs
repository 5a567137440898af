/*
 * Wizard page that shows the license text, lets the user continue only after the view reports that
 * the text was read, and records acceptance on Next.
 */
using System.Windows.Input;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;
using InTouch.Bootstrap.WPF;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

public class EulaViewModel : WizardPage
{
    readonly IEULAManagement _eulaManagement;
    bool _reset;
    public Translation EulaText { get; }
    public override bool CanGoPrevious => true;
    public override bool ShowNextButton => true;
    /// <summary>
    /// Has no setter or initializer, so it always stays false.
    /// </summary>
    public override bool CanCancel { get; }

    public ICommand FinishedReading =>
        new RelayCommand<object>(_ =>
        {
            // Once the page is complete, further read signals do nothing.
            if (CanGoNext)
                return;

            NotifyCompletion();
            // Makes WPF re-query CanExecute so the Next button picks up the completion at once.
            CommandManager.InvalidateRequerySuggested();
        });


    public bool Reset
    {
        get => _reset;
        set
        {
            _reset = value;
            NotifyOfPropertyChange(() => Reset);
        }
    }

    /// <summary>
    /// Acceptance is recorded only when the user moves forward.
    /// </summary>
    public override Action GoNext => () => _eulaManagement.IsEULAAccepted = true;

    public EulaViewModel(ITranslationService translator, IEULAManagement eulaManagement)
        : base(translator)
    {
        _eulaManagement = eulaManagement;
        EulaText = translator.GetResource("Eula_Text");
        NextText = translator.GetResource("EulaViewModel_NextText_Accept");
    }

    public override void Start()
    {
        base.Start();
        // Completion is cleared on every visit, so returning to this page requires reading the
        // text again. Setting Reset to true and then false raises two notifications, giving the
        // view a one-shot signal.
        ResetCompletion();
        Reset = true;
        Reset = false;
    }
}
