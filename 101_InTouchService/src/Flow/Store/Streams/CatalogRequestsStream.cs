/*
 * Declares a public, JSON-persisted stream of catalog requests, stored in the flow cache folder
 * that CommonHostService checks at startup.
 */
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Persisted.Json;
using InTouch.Conventions;
using InTouch.DTO;
using System.IO;

namespace InTouch.Service.Flow.Store.Streams;

internal class CatalogRequestsStream : JsonStream<CatalogRequest>
{
	public override bool Public => true;

	protected override DirectoryInfo Directory => InTouchEnvironment.FlowCacheFolder;
}
