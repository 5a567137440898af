/*
 * A translation whose text is the looked-up resource string filled in with fixed format values.
 * The string is formatted again on every read, so after a culture change the values are placed
 * into the new language's pattern.
 */
namespace InTouch.Bootstrap.Services.Translations
{
    public class FormattedTranslation : Translation
    {
        public override string Resource => string.Format(base.Resource, Values);
        private object[] Values { get; }

        public FormattedTranslation(string key, ICultureProvider cultureProvider, object[] values) : base(key, cultureProvider)
        {
            Values = values;
        }
    }
}
