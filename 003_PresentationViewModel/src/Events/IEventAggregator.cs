namespace Presentation.ViewModel.Events;

/// <summary>
/// One object that both publishes and subscribes, so a single instance can be handed to either role.
/// </summary>
public interface IEventAggregator : IEventPublisher, IEventSubscriber
{
}
