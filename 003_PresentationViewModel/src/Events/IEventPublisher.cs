/*
 * Declares publishing of a given event instance, or of an event type that has a public
 * parameterless constructor.
 */
namespace Presentation.ViewModel.Events;

public interface IEventPublisher
{
    void Publish<T>(T theEvent);
    void Publish<T>() where T : new();
}
