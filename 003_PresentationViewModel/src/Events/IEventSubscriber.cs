/*
 * Registers an action that takes events of type T.
 */
namespace Presentation.ViewModel.Events;

public interface IEventSubscriber
{
    void Subscribe<T>(Action<T> action);
}
