/*
 * Wraps one monitored source for display. Its availability stream becomes a read-only reactive
 * property, and five texts are bound to the translation flow by resource key. The source value
 * picks the three source-specific keys, while the error title and details keys are the same for
 * every source. Each binding gets the caller's disposer, so the caller decides when they end.
 */
using System;
using System.Reactive.Disposables;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using InTouch.App.Flow.Translation.Streams;
using InTouch.ServiceMonitor.Monitor;
using Reactive.Bindings;

namespace InTouch.App.ViewModels;

public class MonitorStatus
{
	public MonitorStatus(MonitorSource source, IObservable<bool> isAvailable, IFlow flow, CompositeDisposable disposer)
	{
		{
			Source = source;
			// The property subscribes to the availability stream and is registered with the
			// disposer through DisposeOn.
			IsAvailable = isAvailable.ToReadOnlyReactiveProperty().DisposeOn(disposer);
			// Example: MonitorSource.Service selects the three _Service keys. Any value not listed
			// here falls back to the Healing keys instead of throwing.
			var (sourceResource, descriptionResource, errorResource) = source switch
			{
				MonitorSource.Server => ("SystemInformation_MonitorStatus_Server", "SystemInformation_MonitorStatus_Server_Description", "SystemInformation_MonitorStatus_Server_Error"),
				MonitorSource.Service => ("SystemInformation_MonitorStatus_Service", "SystemInformation_MonitorStatus_Service_Description", "SystemInformation_MonitorStatus_Service_Error"),
				MonitorSource.MessagingBroker => ("SystemInformation_MonitorStatus_MessagingBroker", "SystemInformation_MonitorStatus_MessagingBroker_Description", "SystemInformation_MonitorStatus_MessagingBroker_Error"),
				_ => ("SystemInformation_MonitorStatus_Healing", "SystemInformation_MonitorStatus_Healing_Description", "SystemInformation_MonitorStatus_Healing_Error")
			};

			SourceText = flow.Bind(translations => translations.ResourceOrDefault(sourceResource), disposer);
			Description = flow.Bind(translations => translations.ResourceOrDefault(descriptionResource), disposer);
			Error = flow.Bind(translations => translations.ResourceOrDefault(errorResource), disposer);

			ErrorTitle = flow.Bind(translations => translations.ResourceOrDefault("SystemInformation_MonitorStatus_Error"), disposer);
			Details = flow.Bind(translations => translations.ResourceOrDefault("SystemInformation_MonitorStatus_Details"), disposer);
		}
	}

	public MonitorSource Source { get; }
	public Reactive.Bindings.ReadOnlyReactiveProperty<bool> IsAvailable { get; }
	public Reactive.Bindings.ReactiveProperty<string> SourceText { get; set; }
	public Reactive.Bindings.ReactiveProperty<string> Description { get; set; }
	public Reactive.Bindings.ReactiveProperty<string> ErrorTitle { get; set; }
	public Reactive.Bindings.ReactiveProperty<string> Error { get; set; }
	public Reactive.Bindings.ReactiveProperty<string> Details { get; set; }
}
