namespace Common;

/// <summary>
/// An optional value. A reference type with value equality, so that records holding Maybes compare
/// by content, and a Maybe itself may still be null where a caller leaves a parameter out.
/// </summary>
public sealed class Maybe<T> : IEquatable<Maybe<T>>
{
    private readonly T value;

    private Maybe(T value, bool hasValue)
    {
        this.value = value;
        HasValue = hasValue;
    }

    public static Maybe<T> Nothing { get; } = new(default!, false);

    public bool HasValue { get; }

    public T Value => HasValue ? value : throw new InvalidOperationException($"Maybe<{typeof(T).Name}> has no value.");

    public static Maybe<T> From(T value) => value is null ? Nothing : new Maybe<T>(value, true);

    public T GetValueOrDefault() => HasValue ? value : default!;

    public static implicit operator Maybe<T>(T value) => From(value);

    public static explicit operator T(Maybe<T> maybe) => maybe.Value;

    public bool Equals(Maybe<T>? other)
        => other is not null && HasValue == other.HasValue && (!HasValue || EqualityComparer<T>.Default.Equals(value, other.value));

    public override bool Equals(object? obj) => obj is Maybe<T> other && Equals(other);

    public override int GetHashCode() => HasValue ? EqualityComparer<T>.Default.GetHashCode(value!) : 0;

    public static bool operator ==(Maybe<T>? left, Maybe<T>? right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(Maybe<T>? left, Maybe<T>? right) => !(left == right);

    public override string ToString() => HasValue ? value?.ToString() ?? string.Empty : string.Empty;
}

/// <summary>
/// Lets callers build a Maybe with the type inferred from the value.
/// </summary>
public static class Maybe
{
    public static Maybe<T> From<T>(T value) => Maybe<T>.From(value);
}
