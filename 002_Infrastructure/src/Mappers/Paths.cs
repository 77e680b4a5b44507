namespace Infrastructure.Mappers;

/// <summary>
/// Local folders of the address books and known devices, under the same database root the
/// application configuration uses for its history and miscellaneous files.
/// </summary>
internal static class Paths
{
    private static readonly string LocalDatabaseDirectory = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "MiriFen", "MTT2", "database");

    public static readonly string DeviceDirectory = Path.Combine(LocalDatabaseDirectory, "devices");

    public static readonly string ClientBookDirectory = Path.Combine(LocalDatabaseDirectory, "clients");

    public static readonly string OperatorBookDirectory = Path.Combine(LocalDatabaseDirectory, "operators");

    public static readonly string SupplierBookDirectory = Path.Combine(LocalDatabaseDirectory, "suppliers");
}
