using Api.Common;
using Bat.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bat.Api.Client.Definitions
{
    /// <summary>
    /// Calls on flocks; each in a sync, WithHttpInfo, Async and WithHttpInfoAsync form.
    /// </summary>
    public interface IFlockApi
    {
        Flock FlockGet(Guid flockId, string expand = null);
        ApiResponse<Flock> FlockGetWithHttpInfo(Guid flockId, string expand = null);
        Task<Flock> FlockGetAsync(Guid flockId, string expand = null);
        Task<ApiResponse<Flock>> FlockGetWithHttpInfoAsync(Guid flockId, string expand = null);
        /// <summary>
        /// The list form has no id, so FlockGet() picks it, while FlockGet(someGuid) picks the
        /// single flock.
        /// </summary>
        IEnumerable<Flock> FlockGet(string expand = null);
        ApiResponse<IEnumerable<Flock>> FlockGetWithHttpInfo(string expand = null);
        Task<IEnumerable<Flock>> FlockGetAsync(string expand = null);
        Task<ApiResponse<IEnumerable<Flock>>> FlockGetWithHttpInfoAsync(string expand = null);
        /// <summary>
        /// Creating takes a FlockCreate and returns the stored Flock.
        /// </summary>
        Flock FlockPost(FlockCreate body);
        ApiResponse<Flock> FlockPostWithHttpInfo(FlockCreate body);
        Task<Flock> FlockPostAsync(FlockCreate body);
        Task<ApiResponse<Flock>> FlockPostWithHttpInfoAsync(FlockCreate body);
        /// <summary>
        /// Updating names the flock by flockId, passed apart from the body.
        /// </summary>
        Flock FlockPut(Guid flockId, Flock body);
        ApiResponse<Flock> FlockPutWithHttpInfo(Guid flockId, Flock body);
        Task<Flock> FlockPutAsync(Guid flockId, Flock body);
        Task<ApiResponse<Flock>> FlockPutWithHttpInfoAsync(Guid flockId, Flock body);
        /// <summary>
        /// Deleting returns a bool instead of the removed flock.
        /// </summary>
        bool FlockDelete(Guid flockId);
        ApiResponse<bool> FlockDeleteWithHttpInfo(Guid flockId);
        Task<bool> FlockDeleteAsync(Guid flockId);
        Task<ApiResponse<bool>> FlockDeleteWithHttpInfoAsync(Guid flockId);
    }
}
