/*
 * Groups FaceResponse entries under one font name and a Guid file-context id. Faces is a List with
 * no initializer, so it is null unless set.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

using System;
using System.Collections.Generic;

public class FacesResponse
{
    #region Properties

    public Guid FileContextId { get; set; }

    public string FontName { get; set; }

    public List<FaceResponse> Faces { get; set; }

    #endregion
}
