using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites.Requests;
using InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites.Requests.Queries;
using InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites.Responses;
using Refit;

namespace InTouch.DataServicesV2.Api.Sdk.Apis;

/// <summary>
/// Pre-Requisites api interface
/// </summary>
[Headers("Authorization: Bearer")]
public interface IPreRequisitesApi
{
    /// <summary>
    /// Add Pre-Requisites for existing file
    /// </summary>
    /// <param name="preRequisitesDefinition">Pre-requisites declaration definition</param>
    /// <returns>A table id</returns>
    [Put("/api/v1/prerequisites/add")]
    Task<ApiResponse<string>> AddForExistingFileAsync(
        [Body] PreRequisitesDefinitionExistingFileRequest preRequisitesDefinition);
    
    /// <summary>
    /// Add Pre-Requisites for new file
    /// </summary>
    /// <param name="newPreRequisitesDefinition">Pre-requisites definition with new file</param>
    /// <returns>A table id</returns>
    [Post("/api/v1/prerequisites/add-for-new")]
    Task<ApiResponse<string>> AddForNewFileAsync(
        [Body] PreRequisitesDefinitionForNewFileRequest newPreRequisitesDefinition);
    
    /// <summary>
    /// Get all Pre-requisites
    /// </summary>
    /// <returns>List of Pre-requisites</returns>
    [Get("/api/v1/prerequisites")]
    Task<ApiResponse<IEnumerable<PreRequisitesDefinitionResponse>>> GetAllAsync();
    
    /// <summary>
    /// Get By Name
    /// </summary>
    /// <param name="name">Name</param>
    /// <returns>Pre-requisites</returns>
    [Get("/api/v1/prerequisites/{name}")]
    Task<ApiResponse<PreRequisitesDefinitionResponse>> GetByNameAsync(string name);
    
    /// <summary>
    /// Validate Pre-requisites definitions
    /// </summary>
    /// <param name="query">Pre-requisites definitions</param>
    /// <returns>Summary and warnings if such exist</returns>
    [Get("/api/v1/prerequisites/validate")]
    Task<ApiResponse<string>> ValidateAsync(ValidatePreRequisitesDefinitionQuery query);
}
