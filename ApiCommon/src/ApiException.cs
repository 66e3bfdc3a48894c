using System;

namespace Api.Common
{
    /// <summary>
    /// A failed API call: the HTTP status (or the code the client rejected the call with) and the answer's body.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(int errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public ApiException(int errorCode, string message, object errorContent)
            : this(errorCode, message)
        {
            ErrorContent = errorContent;
        }

        public int ErrorCode { get; }

        public object ErrorContent { get; }
    }
}
