using Api.Common;
using Bat.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bat.Api.Client.Definitions
{
    /// <summary>
    /// Calls on locations; each in a sync, WithHttpInfo, Async and WithHttpInfoAsync form.
    /// </summary>
    public interface ILocationApi
    {
        Location LocationGet(Guid locationId, string expand = null);
        ApiResponse<Location> LocationGetWithHttpInfo(Guid locationId, string expand = null);
        Task<Location> LocationGetAsync(Guid locationId, string expand = null);
        Task<ApiResponse<Location>> LocationGetWithHttpInfoAsync(Guid locationId, string expand = null);
        /// <summary>
        /// The list form has no id, so LocationGet() picks it, while LocationGet(someGuid) picks
        /// the single location.
        /// </summary>
        IEnumerable<Location> LocationGet(string expand = null);
        ApiResponse<IEnumerable<Location>> LocationGetWithHttpInfo(string expand = null);
        Task<IEnumerable<Location>> LocationGetAsync(string expand = null);
        Task<ApiResponse<IEnumerable<Location>>> LocationGetWithHttpInfoAsync(string expand = null);
        /// <summary>
        /// Creating takes a LocationCreate and returns the stored Location.
        /// </summary>
        Location LocationPost(LocationCreate body);
        ApiResponse<Location> LocationPostWithHttpInfo(LocationCreate body);
        Task<Location> LocationPostAsync(LocationCreate body);
        Task<ApiResponse<Location>> LocationPostWithHttpInfoAsync(LocationCreate body);
        /// <summary>
        /// Updating names the location by locationId, passed apart from the body.
        /// </summary>
        Location LocationPut(Guid locationId, Location body);
        ApiResponse<Location> LocationPutWithHttpInfo(Guid locationId, Location body);
        Task<Location> LocationPutAsync(Guid locationId, Location body);
        Task<ApiResponse<Location>> LocationPutWithHttpInfoAsync(Guid locationId, Location body);
        /// <summary>
        /// Deleting returns a bool instead of the removed location.
        /// </summary>
        bool LocationDelete(Guid locationId);
        ApiResponse<bool> LocationDeleteWithHttpInfo(Guid locationId);
        Task<bool> LocationDeleteAsync(Guid locationId);
        Task<ApiResponse<bool>> LocationDeleteWithHttpInfoAsync(Guid locationId);
    }
}
