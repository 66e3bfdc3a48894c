using System;
using Communication.Contract.Wcf.DataContracts;
using NLog;
using Repository.Web.WebApi;
using Syvilin.Mqueue;

namespace Repository.Web
{
    public sealed partial class WebRepository : IDisposable
    {
        /// <summary>
        /// The connectivity event drives queue registration, so processors are attached only while
        /// the access token is set and detached otherwise.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IWebApi webApi;
        private readonly IProcessQueue processQueue;

        public WebRepository(IWebApi webApi, IProcessQueue processQueue)
        {
            this.webApi = webApi;
            this.processQueue = processQueue;
            this.webApi.ConnectivityStatusChanged += WebApi_ConnectivityStatusChanged;
        }

        private void WebApi_ConnectivityStatusChanged(object sender, Communication.Contract.Wcf.DataContracts.WebApiConnectionInfo e)
        {
            // Every successful login or token refresh raises this event; the processors are removed
            // first so they are attached once, and every lost login removes them.
            if (e.Logged.IsLogged())
            {
                RemoveAllProcessing();
                AddAllProcessing();
            }
            else
            {
                RemoveAllProcessing();
            }
        }
    }
}
