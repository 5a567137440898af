/*
 * Supplies the title and action text for a catalog loading error. Each is a reactive property
 * drawn from translations through the flow, and both are released together on disposal.
 */
using System;
using System.Reactive.Disposables;

using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;

using InTouch.App.Flow.Translation.Streams;

using Reactive.Bindings;

namespace InTouch.App.ViewModels
{
    public class CatalogLoadingErrorViewModel : IDisposable
    {
        #region Fields

        private readonly IFlow                _flow;
        private readonly CompositeDisposable _properties = new();

        #endregion

        #region Constructors

        public CatalogLoadingErrorViewModel(IFlow flow)
        {
            _flow = flow;

            // Each Bind looks up a fixed resource key with ResourceOrDefault and is registered
            // with _properties, so Dispose can release both bindings.
            Title      = flow.Bind<string, Translations>(t => t.ResourceOrDefault("CatalogLoad_Error"), _properties);
            ActionText = flow.Bind<string, Translations>(t => t.ResourceOrDefault("CatalogLoad_Error_Action"), _properties);
        }

        #endregion

        #region Properties

        public ReactiveProperty<string> Title { get; }

        public ReactiveProperty<string> ActionText { get; }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the flow only when it implements IDisposable, then the bindings.
        /// </summary>
        public void Dispose()
        {
            (_flow as IDisposable)?.Dispose();
            _properties?.Dispose();
        }

        #endregion
    }
}
