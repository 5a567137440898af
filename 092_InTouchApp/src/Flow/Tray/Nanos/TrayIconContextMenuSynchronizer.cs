/*
 * Keeps the tray's WPF context menu in step with the TrayContextItems state. Each combination of
 * SystemTray and option list is ignored while the tray is unavailable or the list is empty.
 * Otherwise, a MenuItem is created per option on the UI dispatcher, and the menu's items are then
 * replaced with them on the dispatcher.
 */
using VELNONOR.Presentation.Controls.Symbols;
using Flow.Reactive.Services;
using InTouch.App.Flow.Tray.Streams;
using Reactive.Bindings.Extensions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace InTouch.App.Flow.Tray.Nanos
{
    [SuppressMessage("ReSharper", "AsyncConverter.AsyncAwaitMayBeElidedHighlighting",
        Justification = "UIDispatcherObservableExtensions can't be awaited.")]
    internal sealed class TrayIconContextMenuSynchronizer : QueryNano<SystemTray>
    {
        public override IObservable<Unit> Connect()
            => QueryAndCombineQuery<TrayContextItems>()
                .Select(observer =>
                {
                    var (systemTray, contextItems) = observer;

                    return (systemTray: systemTray, translatedTrayContextOptions: contextItems.Values);
                })
                .Where((observer, _) => observer.systemTray.Available && observer.translatedTrayContextOptions.Any())
                .ObserveOnUIDispatcher()
                .Select(observer =>
                {
                    var menuItems = observer.translatedTrayContextOptions.Select(trayContextOption => new MenuItem
                    {
                        Visibility = trayContextOption.IsVisible ? Visibility.Visible : Visibility.Collapsed,
                        Command = trayContextOption.Action,
                        Icon = new SymbolIcon(trayContextOption.Icon),
                        Header = trayContextOption.Name,
                        IsEnabled = trayContextOption.Enabled
                    }).ToList();

                    return (observer.systemTray, trayMenuItems: menuItems);
                })
                .ObserveOnDispatcher()
                .Do(transaction =>
                {
                    var (systemTray, trayMenuItems) = transaction;

                    // The old items are removed before the new ones are added; without Clear, each
                    // rebuild would append another full copy of the menu.
                    systemTray.ContextMenu.Items.Clear();

                    trayMenuItems.ForEach(menuItem =>
                    {
                        systemTray.ContextMenu.Items.Add(menuItem);
                        menuItem.UpdateLayout();
                    });
                })
                .Select(_ => Unit.Default);
    }
}
