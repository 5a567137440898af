/*
 * Provides localized strings that follow the current UI culture. TranslationService is both
 * factory and culture provider: each Translation it hands out subscribes to CultureChanged and
 * re-announces its Resource property, so bound text is re-read in the new culture. Setting Culture
 * updates the current thread and the default for new threads before raising that event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using InTouch.FullUninstallerApp.Components;
using InTouch.FullUninstallerApp.Properties;

namespace InTouch.FullUninstallerApp.Services;

public class Translation : PropertyChangedBase, IDisposable
{
    private readonly string _key;
    private readonly ICultureProvider _cultureProvider;

    /// <summary>
    /// Looked up on every read, so it reflects the provider's culture at that moment; a missing key
    /// yields null.
    /// </summary>
    public virtual string Resource => Resources.ResourceManager.GetString(_key, _cultureProvider.Culture);

    public Translation(string key, ICultureProvider cultureProvider)
    {
        _key = key;
        _cultureProvider = cultureProvider;

        _cultureProvider.CultureChanged += OnCultureChanged;
    }

    /// <summary>
    /// Detaches from the provider; until then the provider's event keeps the translation reachable
    /// and notifying.
    /// </summary>
    public void Dispose()
    {
        _cultureProvider.CultureChanged -= OnCultureChanged;
    }

    private void OnCultureChanged(object sender, EventArgs e)
    {
        NotifyOfPropertyChange(nameof(Resource));
    }
}

public class FormattedTranslation : Translation
{
    private object[] Values { get; }

    /// <summary>
    /// Formats the text with the stored values, e.g. "{0} of {1}" with 2 and 5 gives "2 of 5"; a
    /// missing resource stays null instead of reaching string.Format.
    /// </summary>
    public override string Resource => base.Resource != null ? string.Format(base.Resource, Values) : null;

    public FormattedTranslation(string key, ICultureProvider cultureProvider, object[] values)
        : base(key, cultureProvider)
    {
        Values = values;
    }
}

public sealed class TranslationService : ITranslationService, ICultureProvider, IDisposable
{
    private IEnumerable<CultureInfo> _allCulturesLazy;

    public Translation GetResource(string key)
    {
        return new Translation(key, this);
    }

    public Translation GetFormattedResource(string key, params object[] values)
    {
        return new FormattedTranslation(key, this, values);
    }

    public CultureInfo Culture
    {
        get => Thread.CurrentThread.CurrentUICulture;
        set
        {
            // Comparing by LCID makes assigning the current culture again a no-op that raises no
            // event.
            if (Thread.CurrentThread.CurrentUICulture.LCID == value.LCID)
            {
                return;
            }

            Thread.CurrentThread.CurrentUICulture = value;
            CultureInfo.DefaultThreadCurrentUICulture = value;

            CultureChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler CultureChanged;
    public IDictionary<string, CultureInfo> AvailableCultures { get; }

    public bool SetCultureFromLcidIfPossible(int lcid)
    {
        // Checking against all known cultures first keeps the CultureInfo constructor from
        // throwing on an unknown identifier.
        if (CultureInfo.GetCultures(CultureTypes.AllCultures).All(c => c.LCID != lcid))
        {
            return false;
        }

        var newCulture = new CultureInfo(lcid);
        // A listed culture matches directly or through the requested culture's parent, so de-AT
        // selects German while en-GB matches nothing, since English is listed as en-US.
        var culture = AvailableCultures.Values.FirstOrDefault(c => c.LCID == newCulture.LCID || c.LCID == newCulture.Parent.LCID);

        if (culture == null)
        {
            return false;
        }
        else
        {
            Culture = culture;
            return true;
        }
    }

    public TranslationService()
    {
        AvailableCultures = new Dictionary<string, CultureInfo>
        {
            { "English", CultureFor("en-US") },
            { "Deutsche", CultureFor("de") },
            { "Español", CultureFor("es") },
            { "Français", CultureFor("fr") },
            { "Italiano", CultureFor("it") },
            { "日本語", CultureFor("ja") },
            { "Polski", CultureFor("pl") },
            { "Português", CultureFor("pt") },
            { "русский", CultureFor("ru") },
            { "Türk", CultureFor("tr") },
            { "中文(简体)", CultureFor("zh-Hans") },
        };
    }

    private IEnumerable<CultureInfo> AllCultures => _allCulturesLazy ?? (_allCulturesLazy = CultureInfo.GetCultures(CultureTypes.AllCultures));

    private Func<string, CultureInfo> CultureFor
    {
        get
        {
            // Single needs exactly one culture with that exact name, otherwise construction
            // throws.
            return prefix => AllCultures.Single(culture => culture.Name.Equals(prefix));
        }
    }

    public void Dispose()
    {
    }
}
