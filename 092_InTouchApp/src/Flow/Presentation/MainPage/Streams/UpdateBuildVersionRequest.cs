/*
 * Event payload wrapping an UpdateBuildVersionCommand; every property, App through RelatedApps,
 * reads through to the stored command on each access rather than holding a snapshot.
 */
using System.Collections.Generic;

using Flow.Reactive.Streams.Ephemeral;

using InTouch.App.Flow.Presentation.MainPage.Commands;

using InTouch.DTO;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class UpdateBuildVersionRequest : StreamData {
  readonly UpdateBuildVersionCommand _cmd;

  public string App =>
    _cmd.App;

  public string Channel =>
    _cmd.Channel;

  public string Version =>
    _cmd.Version;

  public string CommercialVersion =>
    _cmd.CommercialVersion;

  public LicenseStatus LicenseStatus =>
    _cmd.LicenseStatus;

  public string SalesForceProductVersion =>
    _cmd.SalesForceProductVersion;

  public IEnumerable<string> RelatedApps =>
    _cmd.RelatedApps;

  /// <summary>
  /// The command is stored without a null check, so a null command fails only when a property is
  /// first read.
  /// </summary>
  public UpdateBuildVersionRequest(UpdateBuildVersionCommand cmd) {
    _cmd = cmd;
  }
}
