using System;
using System.Reactive.Disposables;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using Reactive.Bindings;

namespace InTouch.App.Flow.Translation.Streams;

static class TranslationsFlowExtensions
{
  /// <summary>
  /// Binds a property to a text of the current translations, e.g. <c>flow.Bind(t => t.ResourceOrDefault("Offline_Indicator"), disposables)</c>.
  /// </summary>
  public static ReactiveProperty<T> Bind<T>(this IFlow flow, Func<Translations, T> selector, CompositeDisposable disposables) =>
    flow.Bind<T, Translations>(selector, disposables);
}
