/*
 * Carries what registry cleanup for an application needs: its name, executable file and file
 * associations. All three are set by the constructor and are read-only afterwards.
 */
using System.Collections.Generic;
using System.IO;
using InTouch.DataServicesClient.DTOs.Manifests;

namespace InTouch.FilesManagement.Services.Registry;

public class RegistryRemoval
{
    public RegistryRemoval(
        string name,
        FileInfo exe,
        IEnumerable<FileAssociation> fileAssociations)
    {
        Name = name;
        Exe = exe;
        FileAssociations = fileAssociations;
    }
        
    public string Name { get; }
    public FileInfo Exe { get; }
    public IEnumerable<FileAssociation> FileAssociations { get; }
}
