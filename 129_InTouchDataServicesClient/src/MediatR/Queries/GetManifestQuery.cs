/*
 * Carries the app, version, channel and optional cache folder for a manifest lookup. HasCache is
 * true only when Cache holds non-whitespace text, and it gates the cache-folder lookup.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.MediatR.Definitions;

namespace InTouch.DataServicesClient.MediatR.Queries;

public class GetManifestQuery : IQuery<Manifest>
{
    public GetManifestQuery(string app, string version, string channel, string cache)
    {
        App = app;
        Version = version;
        Channel = channel;
        Cache = cache;
    }

    public string App { get; }
    public string Version { get; }
    public string Channel { get; }
    public string Cache { get; }
    
    public bool HasCache => !string.IsNullOrWhiteSpace(Cache);
}
