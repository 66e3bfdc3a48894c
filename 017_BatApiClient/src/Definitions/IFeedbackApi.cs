using Api.Common;
using Bat.Api.Models;
using System.IO;
using System.Threading.Tasks;

namespace Bat.Api.Client.Definitions
{
    /// <summary>
    /// Calls on user feedback; each in a sync, WithHttpInfo, Async and WithHttpInfoAsync form.
    /// </summary>
    public interface IFeedbackApi
    {
        bool FeedbackPost(Stream zipFile);
        ApiResponse<bool> FeedbackPostWithHttpInfo(Stream zipFile);
        Task<bool> FeedbackPostAsync(Stream zipFile);
        Task<ApiResponse<bool>> FeedbackPostWithHttpInfoAsync(Stream zipFile);
    }
}
