/*
 * Builds tray menu options by handing the injected container to the caller's functions. Both
 * functions run once, at creation: the action function yields the Action to store, and the
 * visibility function yields a fixed bool.
 */
using System;
using VELNONOR.Presentation.Controls.Symbols;
using StructureMap;

namespace InTouch.App.Flow.Tray.Nanos
{
    internal class TranslatedTrayContextOptionsFactory : ITranslatedTrayContextOptionsFactory
    {
        private readonly IContainer _container;

        public TranslatedTrayContextOptionsFactory(IContainer container)
        {
            _container = container;
        }

        public TranslatedTrayContextOption CreateContextOption(
            string name,
            Func<IContainer, Action> actionFunc,
            Symbol icon,
            bool enable,
            Func<IContainer, bool> isVisibleFunc)
        {
            // Whatever the returned Action resolves from the container happens only when the menu
            // item is invoked, but visibility is settled now and does not change later.
            return new TranslatedTrayContextOption(
                name,
                actionFunc(_container),
                icon,
                enable,
                isVisibleFunc(_container));
        }
    }
}
