/*
 * Request-side counterpart of FileAssociationExtendedResponse: one executable path and the
 * extensions linked to it.
 */
using System.Collections.Generic;

namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

public class FileAssociationExtendedRequest
{
    #region Properties

    public string Exe { get; set; }

    public IEnumerable<FileTypeExtensionRequest> Extensions { get; set; } 
    
    #endregion
}
