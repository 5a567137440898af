/*
 * Wraps a set of product lines as stream data and lets callers look one up by its flavor.
 */
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Ephemeral;
using InTouch.DTO;

namespace InTouch.Service.Flow.Store.Streams;

internal class AvailableProductLines(ProductLines productLines) : StreamData
{
	public ProductLines ProductLines { get; } = productLines;

	/// <summary>
	/// Single throws unless exactly one line has the flavor.
	/// </summary>
	public ProductLine this[string flavor]
		=> ProductLines.Single(p => p.Flavor == flavor);
}
