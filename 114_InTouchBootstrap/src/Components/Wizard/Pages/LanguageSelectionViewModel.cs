/*
 * Lets the user choose the UI culture from the translator's available cultures. The translator is
 * cast to ICultureProvider, so the translation service passed in must also implement that
 * interface. Setting SelectedCulture switches the provider's culture and writes its LCID into the
 * install session. Next only flags the culture as selected. The page is complete from construction
 * because a culture is always chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
	public class LanguageSelectionViewModel : WizardPage
	{
		private readonly IInstallSession _installSession;
		private readonly ICultureManagement _cultureManagement;

		private string _selectedCulture;

		public ICollection<string> Languages => CultureProvider.AvailableCultures.Keys;

		public override bool CanCancel { get; }
		public override bool ShowNextButton { get; } = true;

		public Translation LanguageSelection { get; }

		public string SelectedCulture
		{
			// Falls back to the first key when nothing has been set. First throws if there are no
			// cultures.
			get => _selectedCulture ?? Languages.First();
			set
			{
				_selectedCulture = value;
				// The indexer lookup means the value must be one of the Languages keys.
				CultureProvider.Culture = CultureProvider.AvailableCultures[_selectedCulture];
				_installSession.SelectedLanguageLcid = CultureProvider.Culture.LCID;
			}
		}

		public override Action GoNext => () => _cultureManagement.IsCultureSelected = true;

		private ICultureProvider CultureProvider => (ICultureProvider)Translator;

		public LanguageSelectionViewModel(ITranslationService translator,
			IInstallSession installSession,
			ICultureManagement cultureManagement) : base(translator)
		{
			_installSession = installSession;
			_cultureManagement = cultureManagement;

			// Going through the setter means that constructing the page already applies the
			// culture and writes the LCID back into the session.
			SelectedCulture = GetSupportedCultureFromSessionOrDefault(installSession);
			LanguageSelection = translator.GetResource("LanguageSelection_WelcomeText");

			NotifyCompletion();
		}

		private string GetSupportedCultureFromSessionOrDefault(IInstallSession installSession)
		{
			// With cultures whose LCIDs are 1033 and 1036, a session LCID of 1036 returns the
			// second key, and any unmatched LCID returns the first key.
			if (CultureProvider.AvailableCultures.Any(o => o.Value.LCID == installSession.SelectedLanguageLcid))
			{
				return CultureProvider.AvailableCultures.First(o => o.Value.LCID == installSession.SelectedLanguageLcid).Key;
			}

			return CultureProvider.AvailableCultures.First().Key;
		}
	}
}
