// Stands in for Prism.Events: the event aggregator and its publish/subscribe events.
namespace Prism.Events
{
    public abstract class EventBase
    {
        /// <summary>
        /// Holds the handlers strongly, so a subscriber stays alive until it unsubscribes; Prism's
        /// Subscribe(Action) keeps only a weak reference by default.
        /// </summary>
        private readonly List<Delegate> _subscribers = new();

        protected void AddSubscriber(Delegate action)
        {
            ArgumentNullException.ThrowIfNull(action);
            lock (_subscribers)
            {
                // The same handler subscribed twice is delivered once.
                if (!_subscribers.Contains(action))
                    _subscribers.Add(action);
            }
        }

        protected void RemoveSubscriber(Delegate action)
        {
            lock (_subscribers)
                _subscribers.Remove(action);
        }

        /// <summary>Delivers to every subscriber present when publishing starts, on the publishing thread.</summary>
        protected void Deliver(Action<Delegate> invoke)
        {
            Delegate[] snapshot;
            lock (_subscribers)
                snapshot = _subscribers.ToArray();

            foreach (var subscriber in snapshot)
                invoke(subscriber);
        }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action) => AddSubscriber(action);

        public void Unsubscribe(Action action) => RemoveSubscriber(action);

        public void Publish() => Deliver(d => ((Action)d)());
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => AddSubscriber(action);

        public void Unsubscribe(Action<TPayload> action) => RemoveSubscriber(action);

        public void Publish(TPayload payload) => Deliver(d => ((Action<TPayload>)d)(payload));
    }

    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    /// <summary>One event object per event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEvent), out var e))
                {
                    e = new TEvent();
                    _events.Add(typeof(TEvent), e);
                }

                return (TEvent)e;
            }
        }
    }
}
