/*
 * Links an executable to the file extensions it opens; each extension has its own icon and
 * description.
 */
namespace InTouch.DataServicesClient.DTOs.Manifests;

public class FileAssociation
{
    public string Exe { get; set; }
    public IEnumerable<FileExtension> Extensions { get; set; } = new List<FileExtension>();
}

public class FileExtension
{
    public string Extension { get; set; }
    public string Icon { get; set; }
    public string Description { get; set; }
}
