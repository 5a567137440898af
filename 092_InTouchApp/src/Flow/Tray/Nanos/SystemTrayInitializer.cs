/*
 * Puts the app's icon into the system tray once the main window has loaded. The trigger fires on
 * the first true Loaded value and creates one context menu, and each time that menu's visibility
 * changes inside a popup, it turns off the popup animation. Connect stores the menu in the system
 * tray stream, closes any icon already shown and shows a new one. A left click or double click on
 * the new icon opens the window and brings it to front.
 */
namespace InTouch.App.Flow.Tray.Nanos
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Windows.Controls;
    using VELNONOR.Shell;
    using VELNONOR.Shell.SystemTray;
    using global::Flow.Reactive.Services;
    using Services.Shell.SystemTray;
    using InTouch.App.Commands;
    using Streams;
    using Primitives = System.Windows.Controls.Primitives;

    internal class SystemTrayInitializer : TriggerNano<ContextMenu>
    {
        private readonly ISystemTrayService _systemTrayService;
        private readonly IWindowController _window;

        public SystemTrayInitializer(ISystemTrayService systemTrayService, IWindowController window)
        {
            _systemTrayService = systemTrayService;
            _window = window;
        }

        protected override IObservable<ContextMenu> Trigger =>
            _window.Loaded.Where(loaded => loaded)
                .Take(1)
                .Select(_ => new ContextMenu())
                .Do(contextMenu =>
                {
                    contextMenu.IsVisibleChanged += (sender, args) =>
                    {
                        if (contextMenu.Parent is Primitives.Popup popup)
                        {
                            popup.PopupAnimation = Primitives.PopupAnimation.None;
                        }
                    };
                });

        public override IObservable<Unit> Connect()
        {
            return Trigger
                .Update(this, (ContextMenu contextMenu, Streams.SystemTray systemTray) =>
                {
                    systemTray.ContextMenu = contextMenu;
                    // ContextMenu has just been set to a non-null menu, so Available here depends
                    // only on whether an icon is already stored. That earlier icon is closed
                    // before the new one replaces it in the stream.
                    if (systemTray.Available)
                    {
                        _systemTrayService.Close(systemTray.Icon);
                    }

                    systemTray.Icon = _systemTrayService.ShowInSystemTray(_settings(contextMenu));
                });
        }

        private Func<ContextMenu, SystemTraySettings> _settings =>
            (contextMenu) => new SystemTraySettings
            {
                LeftClickCommand = new ActionCommand(_window.OpenAndBringToFront),
                DoubleClickCommand = new ActionCommand(_window.OpenAndBringToFront),
                ContextMenu = contextMenu
            };
    }
}
