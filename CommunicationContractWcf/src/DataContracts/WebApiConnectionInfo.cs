using System.Runtime.Serialization;
using System.Security.Policy;
using Syvilin.Cognito.Service;

namespace Communication.Contract.Wcf.DataContracts
{
    /// <summary>
    /// A cloud connection: the user's tokens and the addresses of the Bat API and the sensors API.
    /// </summary>
    [DataContract]
    public class WebApiConnectionInfo
    {
        [DataMember]
        public Login Login { get; set; }

        /// <summary>
        /// Url is System.Security.Policy.Url, as the usings bring in.
        /// </summary>
        [DataMember]
        public Url BatApi { get; set; }

        [DataMember]
        public Url SensorsApi { get; set; }

        [DataMember]
        public LoggedStatus Logged { get; set; }
    }

    [DataContract]
    public class Login
    {
        [DataMember]
        public string AccessToken { get; set; }

        [DataMember]
        public string RefreshToken { get; set; }

        [DataMember]
        public string IdToken { get; set; }

        [DataMember]
        public CognitoSettings CognitoSettings { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }

    [DataContract]
    public enum LoggedStatus
    {
        /// <summary>
        /// Unauthorized is 0, so a Logged never set reads as not logged in.
        /// </summary>
        [EnumMember]
        Unauthorized,
        [EnumMember]
        Ok
    }

    public static class LoggedStatusExtensions
    {
        /// <summary>
        /// Only Ok counts as logged in; any other value, including one added later, does not.
        /// </summary>
        public static bool IsLogged(this LoggedStatus status) => status == LoggedStatus.Ok;
    }
}
