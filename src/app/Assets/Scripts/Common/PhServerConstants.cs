using System;

public static class PhServerConstants
{
    // Game server: IXVENEX_SERVER, else the server stand-in on this machine
    public static string CURRENT = Setting("IXVENEX_SERVER", "http://localhost:5080");

    // Realtime database (REST): IXVENEX_DATABASE, else the same server
    public static string DATABASE = Setting("IXVENEX_DATABASE", CURRENT);

    private static string Setting(string name, string defaultValue)
    {
        var value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
