// Stand-in for Prism 4's event aggregator (Microsoft.Practices.Prism.PubSubEvents), which is not served as a
// package here: events published to the subscribers of one aggregator, on the publishing thread.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Subscriptions are held by strong reference until they are unsubscribed. Prism's default
        /// subscription holds the action weakly, so its subscribers can be collected without
        /// unsubscribing.
        /// </summary>
        private readonly List<KeyValuePair<SubscriptionToken, Tuple<Action<TPayload>, Predicate<TPayload>>>> _subscribers =
            new List<KeyValuePair<SubscriptionToken, Tuple<Action<TPayload>, Predicate<TPayload>>>>();

        public SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter = null)
        {
            var token = new SubscriptionToken();
            lock (_subscribers)
            {
                _subscribers.Add(new KeyValuePair<SubscriptionToken, Tuple<Action<TPayload>, Predicate<TPayload>>>(token, Tuple.Create(action, filter)));
            }
            return token;
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            lock (_subscribers)
            {
                // Every subscription with this action is removed here, while Prism removes only
                // the first match.
                _subscribers.RemoveAll(s => s.Value.Item1 == action);
            }
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => s.Key == token);
            }
        }

        public void Publish(TPayload payload)
        {
            List<Tuple<Action<TPayload>, Predicate<TPayload>>> subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.Select(s => s.Value).ToList();
            }
            foreach (var subscriber in subscribers.Where(s => s.Item2 == null || s.Item2(payload)))
            {
                subscriber.Item1(payload);
            }
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>Holds one instance per event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}
