/*
 * Lists staged applications and turns the automatic-updates setting on or off.
 */
namespace InTouch.Bootstrap.Services.Clients;

public interface IInTouchClient
{
    IReadOnlyCollection<string> GetStagedApplications();

    bool UpdateAutoUpdatesSetting(bool enable);
}
