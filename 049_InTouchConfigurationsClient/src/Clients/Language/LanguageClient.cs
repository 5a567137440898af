using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using InTouch.Configurations.Client.Services.Configurations;
using System.Reactive.Subjects;
using System.Reactive.Linq;

 namespace InTouch.Configurations.Client.Clients.Language
{
    public interface ILanguageClient
    {
        IObservable<bool> SetLanguage(int lcid);
        IObservable<CultureInfo> Language { get; }
        IObservable<IEnumerable<CultureInfo>> SupportedLanguages { get; }
    }

    internal class LanguageClient : ILanguageClient
    {
        /// <summary>
        /// Stream of language update notifications
        /// </summary>
        private Subject<(int lcid, Guid UpdateGuid)> LanguageUpdates { get; }

        /// <summary>
        /// Stream of update results
        /// Results are cumulative
        /// </summary>
        private IObservable<IEnumerable<(Guid UpdateId, bool Success)>> UpdateResults { get; }

        /// <summary>
        /// SupportedLanguages is an auto-property initializer, so it is already set when this
        /// constructor builds Language from it.
        /// </summary>
        public LanguageClient(IGlobalSettingsProvider globalSettingsProvider)
        {
            // Starts at once, then rereads every second for each subscriber. DistinctUntilChanged
            // keeps repeated (success, lcid) pairs from flowing on.
            Language = Observable
                .Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
                .Select(_ => {
                    // Read as long because JSON integers come back as long. Reading as int would
                    // fail the cast and return false.
                    bool success = globalSettingsProvider.TryReadObjectSetting(ConfigurationNames.Culture, out long lcid);
                    return (success, lcid);
                })
                //result changes
                .DistinctUntilChanged()
                //convert to CultureInfo
                .Select(read => {
                    // A failed read or an LCID the runtime does not know maps to null, which
                    // triggers the fallback below.
                    if(!read.success) return null;
                    try
                    {
                        return CultureInfo.GetCultureInfo((int)read.lcid);
                    }
                    catch
                    {
                       return null;
                    }
                })
                //Combine with supported languages
                .WithLatestFrom(
                    SupportedLanguages, 
                    (storedCulture, supportedCultures) => {
                        // Matching is by two-letter language, e.g. a stored 1031 (de-DE) selects
                        // the neutral de entry. SingleOrDefault throws if two entries share a
                        // two-letter name.
                        var cultures = supportedCultures.ToList();
                        //use stored culture if supported, otherwise fall back to current culture then first available language in supported
                        var culture = storedCulture != null
                                        ? cultures.SingleOrDefault(c => c.TwoLetterISOLanguageName == storedCulture.TwoLetterISOLanguageName)
                                        : null;

                        culture = culture 
                            ?? cultures.SingleOrDefault(c => c.TwoLetterISOLanguageName == CultureInfo.CurrentCulture.TwoLetterISOLanguageName) 
                            ?? cultures.First();
                        return culture;
                    }
                )
                .DistinctUntilChanged();

            LanguageUpdates = new Subject<(int, Guid)>();
            // The default seed (empty Guid, false) is filtered out below. As a BehaviorSubject, it
            // hands its latest result to each new subscriber, so a SetLanguage caller still sees a
            // write that finished before it subscribed.
            var updateSubject = new BehaviorSubject<(Guid UpdateId, bool Success)>(default);
            UpdateResults = updateSubject
                .Where(result => result.UpdateId != default || result.Success)
                .Select(result => new[] { result } as IEnumerable<(Guid, bool)>)
                .Scan((prev, cur) => prev.Concat(cur));

            //update setting and publish the result
            LanguageUpdates
                .Where(update => update.lcid != default || update.UpdateGuid != default)
                .Select(update => {
                    // Updates with both a zero LCID and an empty Guid are dropped above.
                    // SetLanguage always sends a fresh Guid, so its requests pass.
                    bool success = globalSettingsProvider.WriteSetting(ConfigurationNames.Culture, update.lcid);
                    return (update.UpdateGuid, success);
                })
                .Subscribe(c => updateSubject.OnNext(c));
        }

        /// <summary>
        /// Updates application display language
        /// Only updates after a confirmation of setting by the calling subscriber
        /// </summary>
        /// <param name="lcid">Language code id</param>
        /// <returns></returns>
        public IObservable<bool> SetLanguage(int lcid)
        {
            // The write happens only when the result is subscribed, and again on each
            // subscription, reusing the Guid created by this call.
            return Observable.Return(Guid.NewGuid())
                .Do(guid => LanguageUpdates.OnNext((lcid, guid)))
                .CombineLatest(UpdateResults, (guid, results) =>
                {
                    var result = results.SingleOrDefault(result => result.UpdateId == guid);
                    //wait until update results come in from subject subscriber
                    //a missing result has the default update id
                    bool hasResult = result.UpdateId != default || result.Success;
                    return hasResult && result.Success;
                })
                .Take(1);
        }

        public IObservable<CultureInfo> Language { get; }

        /// <summary>
        /// The first entry, en-US, is the final fallback when neither the stored nor the current
        /// culture is supported.
        /// </summary>
        public IObservable<IEnumerable<CultureInfo>> SupportedLanguages { get; } = 
            Observable.Return(new[]
            {
                CultureInfo.GetCultureInfo(1033), //English-United States
                CultureInfo.GetCultureInfo(7),   //de
                CultureInfo.GetCultureInfo(10),  //es
                CultureInfo.GetCultureInfo(12),  //fr
                CultureInfo.GetCultureInfo(16),  //it
                CultureInfo.GetCultureInfo(17),  //ja
                CultureInfo.GetCultureInfo(21),  //pl
                CultureInfo.GetCultureInfo(22),  //pt
                CultureInfo.GetCultureInfo(25),  //ru
                CultureInfo.GetCultureInfo(31),  //tr
                CultureInfo.GetCultureInfo("zh-Hans"), //zh
                CultureInfo.GetCultureInfo(18) //ko
            });
    }
}
