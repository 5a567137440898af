/*
 * Assembles the settings flyout from translated labels, six toggles and the language choice. Each
 * toggle gets the monitor's availability stream, blocking enable, disable and read callbacks, and
 * a visibility flag. The healing and caching toggles are shown only in development. Every property
 * is registered in Properties and the language subscription in Subscriptions, and Dispose releases
 * both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Services.Shell.Settings;
using InTouch.Client.Clients.Settings;
using InTouch.Configurations.Client.Clients.Language;
using InTouch.Conventions;
using InTouch.ServiceMonitor.Monitor.Service;
using Reactive.Bindings;

namespace InTouch.App.ViewModels;

public sealed class SettingsViewModel : IDisposable, global::InTouch.App.Flow.Presentation.MainPage.IFlyoutContent
{
	private bool _disposed;

	public SettingsViewModel(IFlow flow,
		ISettingsClient settingsClient,
		IServiceMonitor monitor,
		IUserSettings userSettings,
		ILanguageClient languageClient,
		IApplicationEnvironment applicationEnvironment)
	{
		SettingsLabel = flow.Bind(translations => translations.ResourceOrDefault("Settings"), Properties);

		var serviceAvailable = monitor.IsAvailable;

		// For the RequestToggleButtons, the blocking Wait and Result calls run on
		// Scheduler.Default, because that class invokes its callbacks after ObserveOn and Delay
		// there.
		AutoUpdatesToggle = new SimpleToggleButton(flow,
			serviceAvailable,
			"Settings_AutoUpdates",
			() => settingsClient.EnableAutomaticUpdates().Wait(),
			() => settingsClient.DisableAutomaticUpdates().Wait(),
			() => settingsClient.AutomaticUpdatesEnabled(true).Result,
			true, Properties);

		// This toggle reads and writes local user settings, yet it is still enabled only while the
		// service monitor reports availability.
		AutoUpdateNotificationsToggle = new RequestToggleButton(flow,
			serviceAvailable,
			"Settings_UpdateNotifications",
			() => userSettings.AutoUpdateNotifications = true,
			() => userSettings.AutoUpdateNotifications = false,
			() => userSettings.AutoUpdateNotifications, true, Properties);

		HealRepositoryToggle = new RequestToggleButton(flow,
			serviceAvailable,
			"Settings_RepositoryFilesHealing",
			() => settingsClient.EnableRepositoryHealing().Wait(),
			() => settingsClient.DisableRepositoryHealing().Wait(),
			() => settingsClient.RepositoryHealingEnabled(true).Result,
			applicationEnvironment.InDevelopment,
			Properties);

		HealInvalidFilesToggle = new RequestToggleButton(flow,
			serviceAvailable,
			"Settings_InvalidFilesHealing",
			() => settingsClient.EnableInvalidFilesHealing().Wait(),
			() => settingsClient.DisableInvalidFilesHealing().Wait(),
			() => settingsClient.InvalidFilesHealingEnabled(true).Result,
			applicationEnvironment.InDevelopment,
			Properties);

		HealOrphanFilesToggle = new RequestToggleButton(flow,
			serviceAvailable,
			"Settings_OrphanFilesHealing",
			() => settingsClient.EnableOrphanFilesHealing().Wait(),
			() => settingsClient.DisableOrphanFilesHealing().Wait(),
			() => settingsClient.OrphanFilesHealingEnabled(true).Result,
			applicationEnvironment.InDevelopment,
			Properties);

		UseCacheToggle = new RequestToggleButton(flow,
			serviceAvailable,
			"Settings_UseCaching",
			() => settingsClient.EnableUseCaching().Wait(),
			() => settingsClient.DisableUseCaching().Wait(),
			() => settingsClient.UseCachingEnabled(true).Result,
			applicationEnvironment.InDevelopment,
			Properties);

		SelectLanguageLabel = flow.Bind(translations => translations.ResourceOrDefault("Settings_SelectLanguage"), Properties);

		// Both properties start as null until the language client's streams emit.
		Languages = languageClient.SupportedLanguages.ToReactiveProperty(null, ReactivePropertyMode.Default).DisposeOn(Properties);
		CurrentLanguage = languageClient.Language.ToReactiveProperty(null, ReactivePropertyMode.Default).DisposeOn(Properties);
		// Each culture is mapped to a SetLanguage call with its LCID. A null culture maps to a
		// constant false, so no call is made. The empty Subscribe is what starts the chain.
		CurrentLanguage.SwitchSelect(
				culture => culture == null
					? Observable.Return(false)
					: languageClient.SetLanguage(culture.LCID))
			.Subscribe().DisposeOn(Subscriptions);
	}

	public ReactiveProperty<string> SettingsLabel { get; set; }
	public SimpleToggleButton AutoUpdatesToggle { get; }
	public RequestToggleButton HealRepositoryToggle { get; }
	public RequestToggleButton HealInvalidFilesToggle { get; }
	public RequestToggleButton HealOrphanFilesToggle { get; }
	public RequestToggleButton AutoUpdateNotificationsToggle { get; }
	public RequestToggleButton UseCacheToggle { get; }
	public ReactiveProperty<string> SelectLanguageLabel { get; set; }
	public ReactiveProperty<CultureInfo?> CurrentLanguage { get; set; }
	public ReactiveProperty<IEnumerable<CultureInfo>?> Languages { get; set; }
	/// <summary>
	/// Initialized before the constructor body runs, so the constructor can pass it as the
	/// disposer.
	/// </summary>
	private CompositeDisposable Properties { get; } = [];
	private CompositeDisposable Subscriptions { get; } = [];

	/// <summary>
	/// The flag makes a second call a no-op.
	/// </summary>
	public void Dispose()
	{
		if (_disposed) return;

		Properties?.Dispose();
		Subscriptions?.Dispose();

		_disposed = true;
	}
}
