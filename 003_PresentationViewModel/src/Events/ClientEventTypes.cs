/*
 * Four record events, each carrying a client that was added, deleted, edited or selected.
 */
using Domain.Models;

namespace Presentation.ViewModel.Events;

public record ClientAddedEvent(Client Client);

public record ClientDeletedEvent(Client Client);

public record ClientEditedEvent(Client Client);

public record ClientSelectedEvent(Client Client);
