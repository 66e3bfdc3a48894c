using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using NLog;

namespace Services.PublishSubscribe
{
    /// <summary>
    /// Keeps the callback channels of the clients that subscribed (per callback operation name; an empty name
    /// stands for all of them) and calls that operation on each of them on <see cref="Publish"/>. A subscriber
    /// whose channel is no longer open is dropped.
    /// </summary>
    public abstract class SubscriptionManager<T> where T : class
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly Dictionary<string, List<T>> subscribers = new Dictionary<string, List<T>>();

        public void Subscribe() => Subscribe(string.Empty);

        /// <summary>
        /// Must run inside a duplex service operation, since it stores the calling client's
        /// callback channel. A repeated subscription is ignored, and a null name counts as empty.
        /// </summary>
        public void Subscribe(string eventOperation)
        {
            var callback = OperationContext.Current.GetCallbackChannel<T>();
            lock (subscribers)
            {
                var key = eventOperation ?? string.Empty;
                if (!subscribers.TryGetValue(key, out var list))
                    subscribers.Add(key, list = new List<T>());
                if (!list.Contains(callback))
                    list.Add(callback);
            }
        }

        public void Unsubscribe() => Unsubscribe(string.Empty);

        /// <summary>
        /// Unsubscribe() removes only the all-callbacks entry; subscriptions by name remain.
        /// </summary>
        public void Unsubscribe(string eventOperation)
        {
            var callback = OperationContext.Current.GetCallbackChannel<T>();
            lock (subscribers)
            {
                if (subscribers.TryGetValue(eventOperation ?? string.Empty, out var list))
                    list.Remove(callback);
            }
        }

        protected void Publish(string eventOperation, params object[] args)
        {
            // Matched by name over T and its interfaces, the first match wins. An unknown name
            // throws before any subscriber is called.
            var method = AllOperations().FirstOrDefault(m => m.Name == eventOperation)
                ?? throw new InvalidOperationException($"{typeof(T).Name} has no operation {eventOperation}");
            List<T> targets;
            lock (subscribers)
            {
                // A snapshot taken under the lock, so callbacks run without holding it. Distinct
                // gives one call to a client subscribed both to all and to this name.
                targets = subscribers.Where(s => s.Key == eventOperation || s.Key.Length == 0)
                    .SelectMany(s => s.Value).Distinct().ToList();
            }

            foreach (var subscriber in targets)
            {
                try
                {
                    method.Invoke(subscriber, args);
                }
                catch (Exception e)
                {
                    // Invoke wraps the callback's exception, so the inner one is logged.
                    logger.Info(e.InnerException ?? e, $"Publish {eventOperation} failed.");
                    // A channel that is still open stays subscribed after a failed call; any other
                    // is dropped from every list.
                    if ((subscriber as ICommunicationObject)?.State == CommunicationState.Opened)
                        continue;
                    lock (subscribers)
                    {
                        foreach (var list in subscribers.Values)
                            list.Remove(subscriber);
                    }
                }
            }
        }

        private static IEnumerable<System.Reflection.MethodInfo> AllOperations() =>
            new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).SelectMany(t => t.GetMethods());
    }
}
