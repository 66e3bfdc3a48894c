using Api.Common;
using Bat.Api.Models;
using System.Threading.Tasks;

namespace Bat.Api.Client.Definitions
{
    /// <summary>
    /// Calls on the current company's record; each in a sync, WithHttpInfo, Async and WithHttpInfoAsync form.
    /// </summary>
    public interface ICompanyApi
    {
        Company CompanyCurrentGet();
        ApiResponse<Company> CompanyCurrentGetWithHttpInfo();
        Task<Company> CompanyCurrentGetAsync();
        Task<ApiResponse<Company>> CompanyCurrentGetWithHttpInfoAsync();
        Company CompanyCurrentPut(CompanyCreate body);
        ApiResponse<Company> CompanyCurrentPutWithHttpInfo(CompanyCreate body);
        Task<Company> CompanyCurrentPutAsync(CompanyCreate body);
        Task<ApiResponse<Company>> CompanyCurrentPutWithHttpInfoAsync(CompanyCreate body);
    }
}
