using Domain.Models;

namespace Presentation.ViewModel.Events;

/// <summary>
/// Records give value equality over the carried supplier.
/// </summary>
public record SupplierAddedEvent(Supplier Supplier);

public record SupplierDeletedEvent(Supplier Supplier);

public record SupplierEditedEvent(Supplier Supplier);

public record SupplierSelectedEvent(Supplier Supplier);
