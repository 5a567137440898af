/*
 * Each time the language client reports a language, switches thread cultures on the UI dispatcher,
 * logs, and translates every public static property name of the two resource classes; Connect
 * stores that dictionary in Translations through Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Globalization;

using Reactive.Bindings.Extensions;

using System.Reactive;
using System.Reactive.Linq;

using Velnonor.Logging;

using Flow.Reactive.Services;

using InTouch.App.Flow.Translation.Streams;

using InTouch.Configurations.Client.Clients;
using InTouch.Configurations.Client.Clients.Language;

using Properties = InTouch.App.Properties;
using P = VELNONOR.Presentation.Properties;

namespace InTouch.App.Flow.Translation.Nanos;

class Translator
  : TriggerNano<Dictionary<string, string>> {
  readonly ILogger _logger;
  readonly ILanguageClient _languageClient;

  protected override IObservable<Dictionary<string, string>> Trigger =>
    _languageClient.Language.ObserveOnUIDispatcher()
      .Do(culture => {
        // A neutral name such as "de" becomes the specific culture de-DE; the lookups below still
        // use the reported culture itself.
        var cultureInfo = CultureInfo.CreateSpecificCulture(culture.Name);

        // Setting the Default values too makes threads without their own culture follow the
        // change.
        Thread.CurrentThread.CurrentCulture = cultureInfo;
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
      })
      .Do(c => _logger.Debug($"Culture set to {c}"))
      .Select(culture => DefaultResources
        .Select(resource => (resource: resource, translation: GetTranslation(resource, culture)))
        .ToDictionary(translationTuple => translationTuple.resource, translationTuple => translationTuple.translation));

  public override IObservable<Unit> Connect() =>
    Trigger.Update<Dictionary<string, string>, Translations>(this, (dictionary, translations) => {
      // Resources is replaced whole, so no entry from the previous language lingers.
      translations.Resources = dictionary; 
    });

  public Translator(IInTouchConfigurationsClientFactory clientFactory, ILogger logger) {
    _logger = logger;
    _languageClient = clientFactory.GenerateLanguageClient();
  }

  /// <summary>
  /// A name defined in both classes survives Union as two PropertyInfos; Distinct on the names
  /// stops ToDictionary from throwing on the duplicate key.
  /// </summary>
  static IEnumerable<string> DefaultResources =>
    typeof(Properties.Resources)
      .GetProperties(BindingFlags.Static | BindingFlags.Public)
      .Union(typeof(P.Resources).GetProperties(BindingFlags.Static | BindingFlags.Public))
      .Select(pi => pi.Name)
      .Distinct();

  /// <summary>
  /// App resources win and the presentation ones are asked only on null; a name in neither, or any
  /// exception such as a non-string resource, gives null.
  /// </summary>
  internal static string GetTranslation(string resource, CultureInfo culture) {
    try {
      return Properties.Resources.ResourceManager.GetString(resource, culture) ?? 
             P.Resources.ResourceManager.GetString(resource, culture);
    }
    catch {
      return null;
    }
  }
}
