// Stand-in for Quisical's game server (not the real server): command-line entry point.
namespace QuisicalServer;

public static class Program
{
    public static void Main()
    {
        var env = Environment.GetEnvironmentVariable("IXVENEX_SERVER_PORT");
        int port = int.TryParse(env, out var p) ? p : 5080;
        var server = GameServer.Start(port);
        Console.WriteLine("Quisical server stand-in listening on " + server.BaseUrl);
        Thread.Sleep(Timeout.Infinite);
    }
}
