using Domain.Models;

namespace Presentation.ViewModel.Events;

/// <summary>
/// Records give value equality over the carried operator.
/// </summary>
public record OperatorAddedEvent(Operator Operator);

public record OperatorDeletedEvent(Operator Operator);

public record OperatorEditedEvent(Operator Operator);

public record OperatorSelectedEvent(Operator Operator);
