// Stand-in for the outside EventAggregatorModel library (not served by any registry): one
// subscriber's handler for items of type T, the token that UnSubscribe takes back.
using System;

namespace EventAggregatorModel
{
    public class Subscription<T> where T : IEventAggregatorItem
    {
        public Subscription(Action<T> action)
        {
            Action = action;
        }

        public Action<T> Action { get; }
    }
}
