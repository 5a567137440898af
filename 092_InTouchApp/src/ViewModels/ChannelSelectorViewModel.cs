/*
 * Presents the update channels of one named app for selection and reports the version that the
 * chosen channel would install. A flow table query for the app feeds every derived property.
 * Channels reach the view as translated display text, and TargetChannel, TargetVersion and
 * TargetCommercialVersion map that text back to a channel key through the translation resources
 * and ChannelConventions.TranslationKey. The apply command is enabled while the resolved channel
 * differs from the staged one, and it closes the dialog with true. Subscriptions are collected in
 * End and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Flow.Reactive;
using Flow.Reactive.Extensions;
using Flow.Reactive.ReactiveProperty;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using InTouch.Conventions;
using InTouch.DTO;
using Reactive.Bindings;
using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.App.ViewModels;

internal class ChannelSelectorViewModel : DialogViewModel
{
    public ReactiveProperty<string> ApplyCommandLabel { get; set; }

    public ReactiveCommand ApplyCommand { get; }

    public ReactiveProperty<string> AvailableChannelsLabel { get; set; }

    public ReadOnlyReactiveProperty<IEnumerable<string>> AvailableChannels { get; }

    public ReactiveProperty<string> SelectedChannel { get; set; }

    public ReactiveProperty<string> TargetVersionLabel { get; set; }

    public ReadOnlyReactiveProperty<string> TargetVersion { get; set; }

    public ReadOnlyReactiveProperty<string> TargetChannel { get; set; }

    public ReadOnlyReactiveProperty<string> TargetCommercialVersion { get; set; }

    private CompositeDisposable End { get; } = [];

    private bool _disposed;

    public ChannelSelectorViewModel(string appNAme, IFlow flow, IApplicationEnvironment environment, IWindow window)
        : base(window)
    {
        var updateChannel = flow
            .CreateFlowTable<Flow.Catalog.Streams.Catalog, string, Flow.Catalog.Streams.App>(appNAme)
            .Query()
            .Select(a => a);

        // Channel of the staged installation, or null when nothing is staged; the apply command
        // compares the resolved channel against it.
        var installed = updateChannel.Select(app => app.Staged?.Channel)
            .ToReactiveProperty(End);

        var translations = flow
            .Query<Translations>();

        AvailableChannelsLabel = flow
            .Bind(translations => translations
                .Resources["ApplicationInstallPopup_ChannelSelectOne"],
                End);

        // Keys are filtered by the channels the profile allows and sorted by their position in
        // ChannelConventions.Channels; a key absent from that list gets IndexOf -1 and sorts
        // first. With no AvailableVersions the list holds only the stable channel. Each key is
        // then replaced by its translated label, so the list re-emits when either the app or the
        // translations change.
        AvailableChannels = updateChannel.Select(app => app.AvailableVersions?.Keys
                .Where(channel => ChannelConventions.IsAllowed(environment.Profile, app.Name, channel))
                .OrderBy(channel => ChannelConventions.Channels.ToList().IndexOf(channel)).ToList() ?? [ChannelConventions.Stable])
            .CombineLatest(translations,
                (channels, translations) => channels
                    .Select(channel => translations.Resources[ChannelConventions.TranslationKey[channel]]))
            .ToReadOnlyReactiveProperty();

        var channelObs =
                updateChannel
                .Select(app =>
                {
                    // The initial channel comes from a corrupted installation first, then the
                    // staged one, then the entitlement. It is kept only if the app still lists
                    // versions for it; otherwise LatestAvailableChannel is used.
                    var selected = ((Installation)app.Corrupted)?.Channel
                        ?? app.Staged?.Channel
                        ?? app.Entitlement?.Channel;

                    return selected != null && app.AvailableVersions?.ContainsKey(selected) == true
                        ? selected
                        : app.LatestAvailableChannel;
                });

        // Holds display text rather than a channel key, so that it matches an item of
        // AvailableChannels.
        SelectedChannel = translations
            .CombineLatest(channelObs, (translations, channel) => translations.Resources[ChannelConventions.TranslationKey[channel]])
            .ToReactiveProperty(End);

        TargetChannel = updateChannel
            .CombineLatest(SelectedChannel, translations, (_, selected, translations) =>
                {
                    // Reverse lookup: the display text finds its resource key, and that key finds
                    // the channel whose TranslationKey entry points to it. Single requires exactly
                    // one channel mapped to that resource key.
                    string? channelResourceName = translations.Resources
                    .FirstOrDefault(translation => translation.Value == selected).Key;

                    return ChannelConventions.TranslationKey
                        .Single(kvp => kvp.Value == channelResourceName).Key;
                }).ToReadOnlyReactiveProperty()
                .DisposeOn(End);

        TargetVersionLabel = flow.Bind(translations => translations.Resources["ApplicationInstallPopup_VersionLabel"], End);

        TargetVersion =
            updateChannel.CombineLatest(SelectedChannel, translations, (app, selected, translations) =>
                {
                    // Same reverse lookup as TargetChannel; the first version listed under the
                    // resulting channel supplies the build version.
                    var selectedChannel = ChannelConventions.TranslationKey
                        .SingleOrDefault(resource => resource.Value == translations.Resources
                            .FirstOrDefault(translation => translation.Value == selected).Key).Key;

                    return app.AvailableVersions[selectedChannel].First().BuildVersion;
                })
                .ToReadOnlyReactiveProperty()
                .DisposeOn(End);

        TargetCommercialVersion =
            updateChannel.CombineLatest(SelectedChannel, translations, (app, selected, translations) =>
                {
                    // Same as TargetVersion, but reads the commercial version of that first entry.
                    var selectedChannel = ChannelConventions.TranslationKey
                        .SingleOrDefault(resource => resource.Value == translations.Resources
                            .FirstOrDefault(translation => translation.Value == selected).Key).Key;

                    return app.AvailableVersions[selectedChannel].First().CommercialVersion;
                })
                .ToReadOnlyReactiveProperty()
                .DisposeOn(End);

        ApplyCommandLabel = flow.Bind(translations => translations.Resources["ApplicationInstallPopup_InstallButton"], End);

        // Enabled only while the resolved channel differs from the staged one, so re-selecting the
        // staged channel disables it. When nothing is staged, installed is null and any resolved
        // channel enables it.
        ApplyCommand = TargetChannel
            .CombineLatest(installed, (channel, installed) => channel != installed)
            .ToReactiveCommand();

        // Executing the command closes the dialog with result true, and TryCloseAsync pushes the
        // close to a pool thread.
        ApplyCommand.Do(_ => TryCloseAsync(true)).Subscribe().DisposeOn(End);

        // The window title is the format resource filled with the app name; it is refreshed when
        // either the translations or the app change.
        translations
            .CombineLatest(updateChannel,
                (translations, app) => string.Format(translations.Resources["ApplicationInstallPopup_ChannelSelectorPopupDisplayName_Format"], app.Name))
                .Do(displayName => Window.DisplayName = displayName)
                .Subscribe().DisposeOn(End);
    }

    public override void Dispose()
    {
        // Repeated calls return early, so End is disposed only once.
        if (_disposed)
        {
            return;
        }

        base.Dispose();

        End?.Dispose();
        _disposed = true;
    }
}
