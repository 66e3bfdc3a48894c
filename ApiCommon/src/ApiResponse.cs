using System.Collections.Generic;

namespace Api.Common
{
    /// <summary>
    /// An HTTP answer of an API call: status, status message, headers and the body read as <typeparamref name="T"/>.
    /// </summary>
    public class ApiResponse<T>
    {
        public ApiResponse(int statusCode, string statusMessage, IDictionary<string, string> headers, T data)
        {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
            Headers = headers;
            Data = data;
        }

        public int StatusCode { get; }

        public string StatusMessage { get; }

        public IDictionary<string, string> Headers { get; }

        public T Data { get; }
    }
}
