/*
 * State shared by the wizard pages: final status, quiet flag and requested language.
 */
namespace InTouch.FullUninstallerApp.Services;

public interface IUninstallSession
{
    UninstallFinishStatus UninstallStatus { get; set; }
    bool QuietMode { get; }
    int Language { get; }
    bool IsLanguageDefined { get; }
}
