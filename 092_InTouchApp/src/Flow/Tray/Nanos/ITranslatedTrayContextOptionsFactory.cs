/*
 * Contract for building a TranslatedTrayContextOption from a label, an icon and an enabled flag,
 * plus container-based functions for the action and the visibility.
 */
using VELNONOR.Presentation.Controls.Symbols;
using StructureMap;
using System;

namespace InTouch.App.Flow.Tray.Nanos
{
    internal interface ITranslatedTrayContextOptionsFactory
    {
        TranslatedTrayContextOption CreateContextOption(
            string name,
            Func<IContainer, Action> actionFunc,
            Symbol icon,
            bool enable,
            Func<IContainer, bool> isVisibleFunc);
    }
}
