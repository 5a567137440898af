/*
 * Plain mutable implementation of the session; IsLanguageDefined is false only while Language
 * holds the -1 sentinel.
 */
using InTouch.FullUninstallerApp.Services.Arguments;

namespace InTouch.FullUninstallerApp.Services;

internal class UninstallSession : IUninstallSession
{
    public UninstallFinishStatus UninstallStatus { get; set; }
    public bool QuietMode { get; set; }
    public int Language { get; set; }
    public bool IsLanguageDefined => Language != -1;
}
