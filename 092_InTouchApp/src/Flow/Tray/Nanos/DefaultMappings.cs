/*
 * Builds the fixed table that gives each InTouch status its tray icon frames, tooltip, animation
 * type and duration. The constructor fills four entries (Healing, ServiceDown, ServerDown and
 * Online), each from its own builder method, and all of them share one translations stream. Each
 * tooltip is an observable that emits again whenever translations change, and falls back to the
 * compiled resource text when a key is absent. The synchronizer looks entries up by status and
 * turns frame file names into icons only when it needs them.
 */
namespace InTouch.App.Flow.Tray.Nanos
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive.Linq;
    using Status.Streams;
    using Properties;

    internal class DefaultMappings : Dictionary<InTouchStatus, StateIconMap>
    {
        public DefaultMappings(IObservable<Translation.Streams.Translations> translations)
        {
            // Dictionary.Add throws on a duplicate key, so each status can appear only once, and
            // looking up a status with no entry here through the indexer throws.
            Add(InTouchStatus.Healing, HealingMap(translations));
            Add(InTouchStatus.ServiceDown, ServiceDownMap(translations));
            Add(InTouchStatus.ServerDown, ServerDownMap(translations));
            Add(InTouchStatus.Online, OnlineMap(translations));
        }

        public StateIconMap OnlineMap(IObservable<Translation.Streams.Translations> translations)
        {
            // This map has one frame, type Set and TimeSpan.Zero, while the other states pass two
            // or more frames with Linear and a non-zero duration.
            return new StateIconMap(new[]
                {
                    "ok.ico",
                },
                GetResource(translations, nameof(Resources.TrayIcon_Tooltips_AllOk), Resources.TrayIcon_Tooltips_AllOk),
                TrayIconAnimation.Set,
                TimeSpan.Zero);
        }

        public StateIconMap ServerDownMap(IObservable<Translation.Streams.Translations> translations)
        {
            return new StateIconMap(new[]
                {
                    "server.ico",
                    "ok.ico",
                },
                GetResource(translations, nameof(Resources.TrayIcon_Tooltips_ServerDown),
                    Resources.TrayIcon_Tooltips_ServerDown),
                TrayIconAnimation.Linear,
                TimeSpan.FromSeconds(1.74));
        }

        public StateIconMap ServiceDownMap(IObservable<Translation.Streams.Translations> translations)
        {
            return new StateIconMap(new[]
                {
                    "service.ico",
                    "ok.ico",
                },
                GetResource(translations, nameof(Resources.TrayIcon_Tooltips_ServiceDown),
                    Resources.TrayIcon_Tooltips_ServiceDown),
                TrayIconAnimation.Linear,
                TimeSpan.FromSeconds(1.74));
        }

        public StateIconMap HealingMap(IObservable<Translation.Streams.Translations> translations)
        {
            // Thirteen frames, repair_1 to repair_13, are kept in the order listed, with a 2.13
            // second duration instead of the 1.74 used by the two-frame down states.
            return new StateIconMap(new[]
                {
                    "repair_1.ico",
                    "repair_2.ico",
                    "repair_3.ico",
                    "repair_4.ico",
                    "repair_5.ico",
                    "repair_6.ico",
                    "repair_7.ico",
                    "repair_8.ico",
                    "repair_9.ico",
                    "repair_10.ico",
                    "repair_11.ico",
                    "repair_12.ico",
                    "repair_13.ico",
                },
                GetResource(translations, nameof(Resources.TrayIcon_Tooltips_Healing),
                    Resources.TrayIcon_Tooltips_Healing),
                TrayIconAnimation.Linear,
                TimeSpan.FromSeconds(2.13));
        }

        [SuppressMessage("ReSharper", "SuggestVarOrType_SimpleTypes")]
        private IObservable<string> GetResource(
            IObservable<Translation.Streams.Translations> translations, string resource, string defaultValue)
        {
            // Each translations emission is mapped to the translated text stored under the
            // resource's name. For example, if a translation set lacks TrayIcon_Tooltips_Healing,
            // the built-in Resources.TrayIcon_Tooltips_Healing string is emitted instead.
            return translations.Select(t => t.Resources.ContainsKey(resource)
                ? t.Resources[resource]
                : defaultValue);
        }
    }
}
