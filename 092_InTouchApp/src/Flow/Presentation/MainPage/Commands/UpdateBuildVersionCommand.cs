/*
 * Immutable command bundling an app's channel, version strings, license status and related app
 * names. Every value is set once in the constructor and exposed through getters only, and Trace is
 * on. RelatedApps keeps the sequence as passed in, so a lazy sequence is evaluated again by each
 * consumer that enumerates it.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.DTO;
using System.Collections.Generic;

namespace InTouch.App.Flow.Presentation.MainPage.Commands;

internal class UpdateBuildVersionCommand : Command
{
    /// <summary>
    /// Parameters are taken positionally, and salesForceProductVersion comes before licenseStatus,
    /// which is the reverse of the property order below.
    /// </summary>
    public UpdateBuildVersionCommand(string app, string channel, string version, string commercialVersion, string salesForceProductVersion, LicenseStatus licenseStatus, IEnumerable<string> relatedApps)
    {
        App = app;
        Channel = channel;
        Version = version;
        CommercialVersion = commercialVersion;
        SalesForceProductVersion = salesForceProductVersion;
        LicenseStatus = licenseStatus;
        RelatedApps = relatedApps;
    }

    public string App { get; }

    public string Channel { get; }

    public string Version { get; }

    public string CommercialVersion { get; }

    public LicenseStatus LicenseStatus { get; }

    public string SalesForceProductVersion { get; }

    public IEnumerable<string> RelatedApps { get; }

    public override bool Trace => true;
}
