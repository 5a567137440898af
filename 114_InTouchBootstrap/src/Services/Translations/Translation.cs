/*
 * A bindable wrapper around one resource key that reads the key's string in the provider's current
 * culture on every access. It subscribes to CultureChanged when constructed and raises a change
 * notification for Resource, so bound UI refreshes. Dispose must be called to unsubscribe;
 * otherwise the provider keeps a reference to the instance.
 */
using System;
using InTouch.Bootstrap.Properties;
using InTouch.Bootstrap.WPF;

namespace InTouch.Bootstrap.Services.Translations
{
    public class Translation : PropertyChangedBase, IDisposable
    {
        private readonly string _key;
        private readonly ICultureProvider _cultureProvider;

        /// <summary>
        /// The value is not cached, which is why OnCultureChanged only needs to raise a
        /// notification for the new text to appear.
        /// </summary>
        public virtual string Resource =>
            Resources.ResourceManager.GetString(_key, _cultureProvider.Culture);

        public Translation(string key, ICultureProvider cultureProvider)
        {
            _key = key;
            _cultureProvider = cultureProvider;
            _cultureProvider.CultureChanged += OnCultureChanged;
        }

        public void Dispose()
        {
            _cultureProvider.CultureChanged -= OnCultureChanged;
        }

        private void OnCultureChanged(object sender, EventArgs e) => NotifyOfPropertyChange(nameof(Resource));
    }
}
