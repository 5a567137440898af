/*
 * Carries what registry setup for an installed application needs: its name, version, executable,
 * file associations, icon, about URL, publisher and uninstall command. Every value is set by a
 * constructor and read-only afterwards. The two constructors take the same arguments except that
 * the shorter one has no uninstall command.
 */
using System.Collections.Generic;
using System.IO;
using InTouch.DataServicesClient.DTOs.Manifests;

namespace InTouch.FilesManagement.Services.Registry;

public class RegistrySetup
{
    public RegistrySetup(
        string name,
        string version,
        FileInfo exe,
        IEnumerable<FileAssociation> fileAssociations,
        FileInfo icon,
        string aboutUrl,
        string publisher,
        string uninstallCommand)
    {
        Name = name;
        Exe = exe;
        Version = version;
        FileAssociations = fileAssociations;
        Icon = icon;
            
        AboutUrl = aboutUrl;
        Publisher = publisher;
        UninstallCommand = uninstallCommand;
    }
        
    /// <summary>
    /// Leaves out the uninstall command and stores an empty string, so UninstallCommand is never
    /// null from this path.
    /// </summary>
    public RegistrySetup(
        string name,
        string version,
        FileInfo exe,
        IEnumerable<FileAssociation> fileAssociations,
        FileInfo icon,
        string aboutUrl,
        string publisher)
    {
        Name = name;
        Exe = exe;
        Version = version;
        FileAssociations = fileAssociations;
        Icon = icon;
            
        AboutUrl = aboutUrl;
        Publisher = publisher;
        UninstallCommand = string.Empty;
    }
        
    public string Name { get; }
    public string Version { get; }
    public FileInfo Exe { get; }
    public IEnumerable<FileAssociation> FileAssociations { get; }
    public FileInfo Icon { get; }
    public string AboutUrl { get; } 
    public string Publisher { get; }
    public string UninstallCommand { get; }
}
