/*
 * Hands out translations and also serves as their culture provider. It keeps the current UI
 * culture on the thread and holds a fixed set of selectable languages, keyed by their native
 * names. Every translation it creates subscribes to CultureChanged. The Culture setter raises that
 * event after it switches both the current thread's UI culture and the default UI culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace InTouch.Bootstrap.Services.Translations
{
    public sealed class TranslationService:ITranslationService, ICultureProvider, IDisposable
    {
        /// <summary>
        /// Caches the full list of system cultures. It is filled the first time AllCultures is
        /// read.
        /// </summary>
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
                //Ativa o idioma e informar da alteração para que esteja disponivel quando os UI componentes estiverem instanciados em tempo de execução.
                if (Thread.CurrentThread.CurrentUICulture.LCID == value.LCID)
                    return;

                // Setting a culture with the same LCID returns early, so it raises no event. A
                // null value throws on value.LCID.
                Thread.CurrentThread.CurrentUICulture = value;
                // Also setting the default gives threads that have not chosen their own UI culture
                // the new language.
                CultureInfo.DefaultThreadCurrentUICulture = value;

                CultureChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CultureChanged;
        public IDictionary<string, CultureInfo> AvailableCultures { get; }

        /// <summary>
        /// Accepts only an LCID the system knows. It then picks the listed language whose LCID
        /// matches either the culture or its parent. For example, 0x0C0A (es-ES) has the parent es
        /// and so selects Español. en-GB returns false, because its parent, en, is not the listed
        /// en-US. When false is returned, the culture is left unchanged.
        /// </summary>
        public bool SetCultureFromLcidIfPossible(int lcid)
        {
            if (AllCultures.All(c => c.LCID != lcid))
                return false;

            var newCulture = new CultureInfo(lcid);
            var activeCulture = AvailableCultures.Values.FirstOrDefault(c => c.LCID == newCulture.LCID || c.LCID == newCulture.Parent.LCID);

            if (activeCulture == null)
                return false;

            Culture = activeCulture;

            return true;
        }

        public TranslationService()
        {            
            AvailableCultures = new Dictionary<string, CultureInfo>
            {
                {"English", CultureFor("en-US")},
                {"Deutsch", CultureFor("de")},
                {"Español", CultureFor("es")},
                {"Français", CultureFor("fr")},
                {"Italiano", CultureFor("it")},
                {"日本語", CultureFor("ja")},
                {"한국어", CultureFor("ko")},
                {"Polski", CultureFor("pl")},
                {"Português", CultureFor("pt")},
                {"русский", CultureFor("ru")},
                {"Türk", CultureFor("tr")},
                {"中文(简体)", CultureFor("zh-Hans")},
            };
        }

        private IEnumerable<CultureInfo> AllCultures => _allCulturesLazy ??= CultureInfo.GetCultures(CultureTypes.AllCultures);

        /// <summary>
        /// Single throws if no culture has exactly that name, so an unknown tag in the list makes
        /// the constructor fail.
        /// </summary>
        private Func<string, CultureInfo> CultureFor => prefix => AllCultures.Single(culture => culture.Name.Equals(prefix));

        /// <summary>
        /// Holds nothing to release: the service subscribes to no events itself.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
