/*
 * Assigns banner images to catalog apps that have none. Each query yields the apps whose
 * BannerResource is null, and Scan keeps the names already seen so that only newly appearing ones
 * are loaded and written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Flow.Reactive.Services;
using InTouch.DTO;
using System.Reactive.Linq;
using Velnonor.Logging;

namespace InTouch.App.Flow.Catalog.Nanos;

internal class StaticAssetsScanner
	:
  QueryNano<Streams.Catalog>
{
	public override IObservable<Unit> Connect() =>
		Query.Select
			   (
				   catalog =>
					   catalog.GetAllKeys()
							  .Where
							   (
								   key => catalog.GetData(key).BannerResource == null
							   )
							  .ToList()
			   )
			  .Scan
			   (
				   ( Parsed: new List<string>(), Unparsed: new List<string>(), NeedsUpdate: false ),
				   (prev, cur) =>
				   {
					   // Parsed is the seed list, mutated across scans. Example: the first query
					   // [A, B] gives toAdd [A, B] and an update; a repeated [A, B] gives an empty
					   // toAdd and no update, so a banner that stayed null is not retried.
					   var toRemove = prev.Parsed.Except(cur)
										  .ToList();

					   var toAdd = cur.Except(prev.Parsed)
									  .ToList();

					   List<string> parsed = prev.Parsed;

					   toAdd.ForEach(app => parsed.Add(app));
					   toRemove.ForEach(app => parsed.Remove(app));

					   return ( Parsed: parsed,
							   Unparsed: toAdd,
							   NeedsUpdate: toAdd.Any() && toAdd.All(item => !prev.Unparsed.Contains(item)) );
				   }
			   )
			  .Where(scan => scan.NeedsUpdate)
			  .Select(scan => scan.Unparsed)
			  .Update<List<string>, Streams.Catalog>
			   (
				   this,
				   (unparsed, catalog) =>
				   {
					   unparsed.ToList()
							   .ForEach
								(
									app =>
									{
										Streams.App availableApp = catalog.GetData(app);
										availableApp.BannerResource = GetImageFor(app);

										catalog.UpdateOrInsert(app, availableApp);
									}
								);
				   }
			   );

	private static readonly System.Windows.Media.Imaging.BitmapImage? _defaultAssetResource = GetImageFor("Default");
	private static System.Windows.Media.Imaging.BitmapImage? GetImageFor(string app)
	{
		try
		{
			// Any failure to build the image is logged and falls back to the default image. While
			// _defaultAssetResource is itself being initialised, that field is still null, so a
			// missing Default image yields null.
			return new System.Windows.Media.Imaging.BitmapImage(new System.Uri($"pack://application:,,,/Resources/Images/Applications/{System.Uri.EscapeDataString(app)}.png"));
		}
		catch
		{
			Log.For(typeof(StaticAssetsScanner)).Error("Unable to find app {app} image", app);

			return _defaultAssetResource;
		}
	}
}
