/*
 * On each catalog query, maps every app flagged as an installed service to its Staged properties,
 * keyed by app name, and sends the whole map as one UpdatesWindowsServicesCommand.
 * DictionaryEqualKeysComparer in DistinctUntilChanged holds back results it treats as unchanged,
 * so a command goes out only when that comparer sees a difference. ToDictionary throws if two
 * selected apps share a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.ServiceMonitor.Flow.WindowsServices.Commands;

namespace InTouch.App.Flow.Catalog.Nanos;

internal class RegisterWindowsServices
	:
  QueryNano<Streams.Catalog>
{
	public override IObservable<Unit> Connect() => Query.Select(
															 catalog
																 => catalog.GetAllData()
																		   .Where(app => app.IsService && app.IsInstalled)
																		   .Select(app => ( app.Name, app.Staged.Properties ))
																		   .ToDictionary(x => x.Name, x => (IDictionary<string, string>)x.Properties))
													.DistinctUntilChanged(new DictionaryEqualKeysComparer())
													.Select<IDictionary<string, IDictionary<string, string>>,
														 UpdatesWindowsServicesCommand>
													 (appPropertiesByAppName => new UpdatesWindowsServicesCommand(appPropertiesByAppName))
													.SendCommand<UpdatesWindowsServicesCommand, UpdatesWindowsServicesCommand>
													 (
														 this,
														 command => command
													 );
}
