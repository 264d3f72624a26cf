// Stand-in for the outside EventAggregatorModel library (not served by any registry): a
// process-wide publish/subscribe hub. Publish hands the item, on the caller's thread, to every
// subscriber of the item's type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EventAggregatorModel
{
    public class EventAggregator
    {
        private readonly Dictionary<Type, List<object>> _subscriptions = new Dictionary<Type, List<object>>();

        public static EventAggregator Instance { get; } = new EventAggregator();

        public Subscription<T> Subscribe<T>(Action<T> action) where T : IEventAggregatorItem
        {
            var subscription = new Subscription<T>(action);
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(T), out var list))
                    _subscriptions[typeof(T)] = list = new List<object>();
                list.Add(subscription);
            }

            return subscription;
        }

        public void UnSubscribe<T>(Subscription<T> subscription) where T : IEventAggregatorItem
        {
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(typeof(T), out var list))
                    list.Remove(subscription);
            }
        }

        public void Publish<T>(T item) where T : IEventAggregatorItem
        {
            List<Subscription<T>> subscribers;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(T), out var list)) return;
                subscribers = list.Cast<Subscription<T>>().ToList();
            }

            foreach (var subscription in subscribers)
                subscription.Action(item);
        }
    }
}
