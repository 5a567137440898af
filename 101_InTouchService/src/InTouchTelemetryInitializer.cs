/*
 * Stamps every Application Insights telemetry item with the same fixed cloud role name and role
 * instance.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace InTouch.Service {

  internal class InTouchTelemetryInitializer : ITelemetryInitializer {

    public void Initialize(ITelemetry telemetry) {
      telemetry.Context.Cloud.RoleName = "InTouchService";
      telemetry.Context.Cloud.RoleInstance = "localhost";
    }

  }

}
