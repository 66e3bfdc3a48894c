/*
 * Wraps a WCF duplex channel to a publish/subscribe service, with the callbacks object receiving
 * what the service pushes back. The constructor calls Init to build the factory and channel. The
 * subscribe and unsubscribe calls catch their own failures and report them through DisplayError.
 * Derived classes send through TrySend, which rebuilds the channel and resubscribes once when a
 * call fails. Dispose closes the factory, or aborts it if it is faulted.
 */
using NLog;
using Services.DataContracts;
using Services.PublishSubscribe.Contracts;
using System;
using System.ServiceModel;
using Communication.Contract.Wcf.BindingConstants;

namespace Syvilin.Bat.Collector.Core.Service_References
{
    public class BaseWcfSubscriptionClient<T> : IDisposable where T : class, ISubscriptionContract
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly object callbacks;
        private readonly string address;
        private readonly Action<string> errorAction;
        private DuplexChannelFactory<T> factory;

        /// <summary>
        /// Set while TrySend runs its single retry, so that a second failure is reported instead of
        /// rebuilding and recursing again.
        /// </summary>
        protected bool reseted = false;

        protected T Channel;

        protected BaseWcfSubscriptionClient(object callbacks, string address, 
            Action<string> errorAction = null)
        {
            this.callbacks = callbacks;
            this.address = address;
            this.errorAction = errorAction;

            Init();
        }

        protected void Init()
        {
            // A net.tcp address takes TCP without security (named pipes can't be reached under Mono).
            var binding = this.address.StartsWith("net.tcp:", StringComparison.OrdinalIgnoreCase)
                ? new NetTcpBinding(SecurityMode.None)
                : ServiceNetPipeBindingConstants.NetPipeBinding;
            // WCF dispatches service-to-client calls to the callbacks object given here.
            this.factory = new DuplexChannelFactory<T>(this.callbacks, binding, this.address);
            this.factory.AddGenericResolver<T>();
            this.Channel = this.factory.CreateChannel();
        }

        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // A faulted factory cannot be closed gracefully, so it is aborted instead.
                if (this.factory.State == CommunicationState.Faulted)
                {
                    this.factory.Abort();
                }
                else
                {
                    this.factory.Close();
                }
            }
            catch (Exception e)
            {
                // Close can still throw, for example when it times out. Aborting afterwards makes
                // sure the factory is torn down anyway.
                this.logger.Warn(e, "Dispose WCF Client exception ");
                this.factory.Abort();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void TrySend(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                // For example, the first failure sees reseted false, so the channel is rebuilt,
                // resubscribed and the action retried with reseted true. If that retry also
                // throws, it takes the else branch, reports the error and clears the flag. A call
                // therefore gets at most one retry.
                if (this.reseted == false)
                {
                    this.Init();
                    // Subscribe reports its own errors instead of throwing, so the retry still
                    // runs even if resubscribing fails.
                    this.Subscribe();
                    this.reseted = true;
                    this.TrySend(action);
                    this.reseted = false;
                }
                else
                {
                    this.DisplayError(e);
                    this.reseted = false;
                }
            }
        }

        public void Subscribe()
        {
            try
            {
                this.Channel.Subscribe();
            }
            catch (Exception e)
            {
                this.DisplayError(e);
            }
        }

        public void Subscribe(string eventOperation)
        {
            try
            {
                this.Channel.Subscribe(eventOperation);
            }
            catch (Exception e)
            {
                this.DisplayError(e);
            }
        }

        public void Unsubscribe(string eventOperation)
        {
            try
            {
                this.Channel.Unsubscribe(eventOperation);
            }
            catch (Exception e)
            {
                this.DisplayError(e);
            }
        }

        public void Unsubscribe()
        {
            try
            {
                this.Channel.Unsubscribe();
            }
            catch (Exception e)
            {
                this.DisplayError(e);
            }
        }

        protected void DisplayError(Exception e)
        {
            // The message embeds the channel's string form to show which channel failed.
            string msg = string.Format("No listening services! {0}", this.Channel);

            this.logger.Warn(e, msg);
            if (this.errorAction != null)
            {
                this.errorAction(msg);
            }
        }
    }
}
