/*
 * One file of a manifest: its name, destination, size and two hashes. Manifest.DistinctFiles
 * deduplicates files by FileHash.
 */
namespace InTouch.DataServicesClient.DTOs.Manifests;

public class ManifestFile
{
    public string FileName { get; set; }
    public string DestinationPath { get; set; }
    public string FileHash { get; set; }
    public string FunctionalHash { get; set; }
    public long FileSize { get; set; }
}
