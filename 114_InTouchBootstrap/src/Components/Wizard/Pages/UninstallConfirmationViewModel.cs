/*
 * Confirmation page shown before uninstalling that lists the applications found as installed.
 * Start asks the InTouch client for staged applications. When that yields null or nothing, it
 * lists the subfolders of the apps installation folder instead, defaulting to InTouch alone when
 * that folder is absent. Completion is signalled only after the list is set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InTouch.Bootstrap.Services.Clients;
using InTouch.Bootstrap.Configurations;
using InTouch.Bootstrap.Services.Translations;
using static InTouch.Bootstrap.Properties.Resources;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

public class UninstallConfirmationViewModel : WizardPage
{
    #region private fields
    private readonly IInTouchClient _inTouchClient;

    private IReadOnlyCollection<string>? _installedApplication;
    #endregion

    #region public properties
    public override bool ShowNextButton => true;

    public override bool CanCancel => false;
    public override bool CanGoPrevious => true;

    public IReadOnlyCollection<string>? InstalledApplication
    {
        get => _installedApplication;
        set
        {
            // There is no equality check, so every assignment notifies both this property and the
            // derived AnyAppInstalled.
            _installedApplication = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(AnyAppInstalled));
        }
    }

    public bool AnyAppInstalled
    {
        get
        {
            // True only when the list holds some entry other than exactly InTouch
            // (case-sensitive). A list of just InTouch, or null, gives false.
            if (InstalledApplication != null)
                return InstalledApplication.Any(app => !app.Equals("InTouch"));
            return false;
        }
    }
    public Translation? UninstallConfirmationMessageText { get; }

    public Translation? UninstallConfirmationMessageListText { get; }

    #endregion
    #region public method
    public override void Start()
    {
        InstalledApplication = FirstStrategyToGetInstalledApplications();

        if (InstalledApplication is null || InstalledApplication.Any() == false)
        {
            InstalledApplication = SecondStrategyToGetInstalledApplications();

        }
        NotifyCompletion();
    }
    #endregion

    #region constructor
    public UninstallConfirmationViewModel(ITranslationService translator, IInTouchClient inTouchClient) : base(translator)
    {
        _inTouchClient = inTouchClient;

        NextText = translator.GetResource(nameof(UninstallationConfirmation_NextText));
        PreviousText = translator.GetResource(nameof(UninstallationConfirmation_PreviousText));
        UninstallConfirmationMessageText     = translator.GetResource(nameof(Uninstall_Confirmation_Message)); 
        UninstallConfirmationMessageListText = translator.GetResource(nameof(Uninstall_Confirmation_MessageList)); 
    }
    #endregion

    #region private method
    private static IReadOnlyCollection<string> SecondStrategyToGetInstalledApplications()
    {
        var staged = new DirectoryInfo(Configurations.Conventions.AppsInstallationFolder);

        // Example: a folder with subfolders A and B gives [A, B]. An existing but empty folder
        // gives an empty list, which is not replaced by the InTouch default.
        if (staged.Exists)
            return staged.GetDirectories("*")
                         .Select(p => p.Name)
                         .ToList();

        return new[] { "InTouch" };
    }

    private IReadOnlyCollection<string> FirstStrategyToGetInstalledApplications()
    {
        return _inTouchClient.GetStagedApplications();
    }
    #endregion
}
