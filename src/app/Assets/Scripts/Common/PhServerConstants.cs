using System;

/// <summary>
/// CURRENT must stay above DATABASE: static fields start in text order, and DATABASE reads CURRENT
/// as its default.
/// </summary>
public static class PhServerConstants
{
    // Game server: IXVENEX_SERVER, else the server stand-in on this machine
    public static string CURRENT = Setting("IXVENEX_SERVER", "http://localhost:5080");

    // Realtime database (REST): IXVENEX_DATABASE, else the same server
    public static string DATABASE = Setting("IXVENEX_DATABASE", CURRENT);

    // Request signing: IXVENEX_APP_ID and IXVENEX_SECRET, else the placeholders that the server stand-in knows
    public static string APP_ID = Setting("IXVENEX_APP_ID", "YOUR_APP_ID");
    public static string SECRET = Setting("IXVENEX_SECRET", "YOUR_SECRET");

    private static string Setting(string name, string defaultValue)
    {
        var value = Environment.GetEnvironmentVariable(name);
        // An empty variable counts as unset.
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
