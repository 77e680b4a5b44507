namespace Domain;

/// <summary>
/// Marks a property whose value is not user-facing text, so the translatability check skips it.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class CheckTranslatibilityIgnoreAttribute : Attribute
{
}
