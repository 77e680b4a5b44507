namespace Presentation.ViewModel.Events;

/// <summary>
/// Delivers each event synchronously on the publisher's thread to the handlers subscribed to its
/// exact type, in subscription order. Handlers run over a snapshot of the list, so a handler may
/// publish or subscribe again while the event is delivered.
/// </summary>
public class Messenger : IEventAggregator
{
    private readonly Dictionary<Type, List<Delegate>> handlersByEventType = new();
    private readonly object handlersLock = new();

    public void Publish<T>(T theEvent)
    {
        Delegate[] handlers;

        lock (handlersLock)
        {
            if (!handlersByEventType.TryGetValue(typeof(T), out List<Delegate>? subscribed))
            {
                return;
            }

            handlers = subscribed.ToArray();
        }

        foreach (Delegate handler in handlers)
        {
            ((Action<T>)handler)(theEvent);
        }
    }

    public void Publish<T>() where T : new()
    {
        Publish(new T());
    }

    public void Subscribe<T>(Action<T> action)
    {
        ArgumentNullException.ThrowIfNull(action);

        lock (handlersLock)
        {
            if (!handlersByEventType.TryGetValue(typeof(T), out List<Delegate>? subscribed))
            {
                subscribed = new List<Delegate>();
                handlersByEventType.Add(typeof(T), subscribed);
            }

            subscribed.Add(action);
        }
    }
}
