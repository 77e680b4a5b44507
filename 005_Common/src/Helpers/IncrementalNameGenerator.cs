namespace Common.Helpers;

public static class IncrementalNameGenerator
{
    /// <summary>
    /// The name itself when it is free, else "name (2)", "name (3)", … the first one not taken
    /// (compared case-insensitively).
    /// </summary>
    public static string GenerateNextAvailableName(string name, IEnumerable<string> existingNames)
    {
        var taken = new HashSet<string>(existingNames, StringComparer.OrdinalIgnoreCase);
        if (!taken.Contains(name))
            return name;
        int index = 2;
        while (taken.Contains($"{name} ({index})"))
            index++;
        return $"{name} ({index})";
    }
}
