using System;
using RestSharp;

namespace Api.Common
{
    /// <summary>
    /// Turns an answer into the exception to throw for it, or null when the call succeeded.
    /// </summary>
    public delegate Exception ExceptionFactory(string methodName, IRestResponse response);

    /// <summary>
    /// What every API class offers about where and how it calls.
    /// </summary>
    public interface IApiAccessor
    {
        Configuration Configuration { get; set; }

        string GetBasePath();

        ExceptionFactory ExceptionFactory { get; set; }
    }
}
