/*
 * Links one executable path string to the file extensions associated with it, each extension
 * carrying an icon and a description.
 */
using System.Collections.Generic;

namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

public class FileAssociationExtendedResponse
{
    #region Properties

    public string Exe { get; set; }

    public IEnumerable<FileTypeExtensionResponse> Extensions { get; set; } 

    #endregion
}
