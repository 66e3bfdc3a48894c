using Api.Common;
using Bat.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bat.Api.Client.Definitions
{
    /// <summary>
    /// Calls on birds (growth curves) and bird templates; each in a sync, WithHttpInfo, Async and WithHttpInfoAsync form.
    /// </summary>
    public interface IBirdApi : IApiAccessor
    {
        /// <summary>
        /// The WithHttpInfo forms return the same value wrapped in an ApiResponse; the Async forms
        /// return it as a Task.
        /// </summary>
        Bird BirdGet(Guid birdId, string expand = null);
        ApiResponse<Bird> BirdGetWithHttpInfo(Guid birdId, string expand = null);
        Task<Bird> BirdGetAsync(Guid birdId, string expand = null);
        Task<ApiResponse<Bird>> BirdGetWithHttpInfoAsync(Guid birdId, string expand = null);
        /// <summary>
        /// The list form has no id, so BirdGet() or BirdGet("x") picks it, while BirdGet(someGuid)
        /// picks the single bird.
        /// </summary>
        IEnumerable<Bird> BirdGet(string expand = null);
        ApiResponse<IEnumerable<Bird>> BirdGetWithHttpInfo(string expand = null);
        Task<IEnumerable<Bird>> BirdGetAsync(string expand = null);
        Task<ApiResponse<IEnumerable<Bird>>> BirdGetWithHttpInfoAsync(string expand = null);
        /// <summary>
        /// Creating takes a BirdCreate, not a Bird, and returns the Bird the service stored.
        /// </summary>
        Bird BirdPost(BirdCreate body);
        ApiResponse<Bird> BirdPostWithHttpInfo(BirdCreate body);
        Task<Bird> BirdPostAsync(BirdCreate body);
        Task<ApiResponse<Bird>> BirdPostWithHttpInfoAsync(BirdCreate body);
        /// <summary>
        /// Updating names the bird by birdId, passed apart from the body.
        /// </summary>
        Bird BirdPut(Guid birdId, Bird body);
        ApiResponse<Bird> BirdPutWithHttpInfo(Guid birdId, Bird body);
        Task<Bird> BirdPutAsync(Guid birdId, Bird body);
        Task<ApiResponse<Bird>> BirdPutWithHttpInfoAsync(Guid birdId, Bird body);
        /// <summary>
        /// Deleting returns a bool instead of the removed bird.
        /// </summary>
        bool BirdDelete(Guid birdId);
        ApiResponse<bool> BirdDeleteWithHttpInfo(Guid birdId);
        Task<bool> BirdDeleteAsync(Guid birdId);
        Task<ApiResponse<bool>> BirdDeleteWithHttpInfoAsync(Guid birdId);
        /// <summary>
        /// Templates come back as the same Bird type as the birds themselves.
        /// </summary>
        IEnumerable<Bird> BirdTemplateGet(string expand = null);
        ApiResponse<IEnumerable<Bird>> BirdTemplateGetWithHttpInfo(string expand = null);
        Task<IEnumerable<Bird>> BirdTemplateGetAsync(string expand = null);
        Task<ApiResponse<IEnumerable<Bird>>> BirdTemplateGetWithHttpInfoAsync(string expand = null);
        /// <summary>
        /// Template lookups by product name take a name and no expand.
        /// </summary>
        IEnumerable<Bird> BirdTemplateGetByProductName(string name);
        ApiResponse<IEnumerable<Bird>> BirdTemplateGetByProductNameWithHttpInfo(string name);
        Task<IEnumerable<Bird>> BirdTemplateGetByProductNameAsync(string name);
        Task<ApiResponse<IEnumerable<Bird>>> BirdTemplateGetByProductNameWithHttpInfoAsync(string name);
        /// <summary>
        /// Returns company names as plain strings, not Company records.
        /// </summary>
        IEnumerable<string> BirdTemplateGetCompany();
        ApiResponse<IEnumerable<string>> BirdTemplateGetCompanyWithHttpInfo();
        Task<IEnumerable<string>> BirdTemplateGetCompanyAsync();
        Task<ApiResponse<IEnumerable<string>>> BirdTemplateGetCompanyWithHttpInfoAsync();
        IEnumerable<string> BirdTemplateGetCompanyName(string name);
        ApiResponse<IEnumerable<string>> BirdTemplateGetCompanyNameWithHttpInfo(string name);
        Task<IEnumerable<string>> BirdTemplateGetCompanyNameAsync(string name);
        Task<ApiResponse<IEnumerable<string>>> BirdTemplateGetCompanyNameWithHttpInfoAsync(string name);
        /// <summary>
        /// These product-name and company calls mirror the template calls above, but on birds.
        /// </summary>
        IEnumerable<Bird> BirdGetByProductName(string name);
        ApiResponse<IEnumerable<Bird>> BirdGetByProductNameWithHttpInfo(string name);
        Task<IEnumerable<Bird>> BirdGetByProductNameAsync(string name);
        Task<ApiResponse<IEnumerable<Bird>>> BirdGetByProductNameWithHttpInfoAsync(string name);
        IEnumerable<string> BirdGetCompany();
        ApiResponse<IEnumerable<string>> BirdGetCompanyWithHttpInfo();
        Task<IEnumerable<string>> BirdGetCompanyAsync();
        Task<ApiResponse<IEnumerable<string>>> BirdGetCompanyWithHttpInfoAsync();
        IEnumerable<string> BirdGetCompanyName(string name);
        ApiResponse<IEnumerable<string>> BirdGetCompanyNameWithHttpInfo(string name);
        Task<IEnumerable<string>> BirdGetCompanyNameAsync(string name);
        Task<ApiResponse<IEnumerable<string>>> BirdGetCompanyNameWithHttpInfoAsync(string name);
    }
}
