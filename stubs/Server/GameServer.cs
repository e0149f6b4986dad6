// Stand-in for Quisical's game server (not the real server): serves made-up quiz data on loopback.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace QuisicalServer;

public class GameServer
{
    const string AuthPrefix = "HmacSHA512 Ixvenex:";
    // The request-signing pair, from the game's settings (IXVENEX_APP_ID, IXVENEX_SECRET) with the same placeholders
    static readonly string AppId = Setting("IXVENEX_APP_ID", "YOUR_APP_ID"), Secret = Setting("IXVENEX_SECRET", "YOUR_SECRET");
    static string Setting(string name, string defaultValue) => Environment.GetEnvironmentVariable(name) is string v && v.Length > 0 ? v : defaultValue;

    readonly HttpListener listener = new HttpListener();
    readonly string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
    // Realtime-database stand-in: userId -> (deviceId -> stored string).
    readonly Dictionary<string, Dictionary<string, string>> devices = new Dictionary<string, Dictionary<string, string>>();

    public string BaseUrl { get; }

    GameServer(int port)
    {
        BaseUrl = "http://localhost:" + port;
        listener.Prefixes.Add(BaseUrl + "/");
    }

    public static GameServer Start(int port)
    {
        var server = new GameServer(port);
        server.listener.Start();
        new Thread(server.Loop) { IsBackground = true, Name = "GameServer" }.Start();
        return server;
    }

    public void Stop()
    {
        try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
    }

    void Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; } // listener stopped
            Task.Run(() => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        var res = ctx.Response;
        try
        {
            var path = req.Url.AbsolutePath;
            Match m;
            if (req.HttpMethod == "GET" && path.StartsWith("/ixvenex/") && !IsSigned(req))
                Send(res, 401, "text/plain", "Unauthorized");
            else if (req.HttpMethod == "GET" && path == "/ixvenex/language/get/all")
                Send(res, 200, "application/json", ReadText("languages.json"));
            else if (req.HttpMethod == "GET" && (m = Regex.Match(path, @"^/ixvenex/topic/get/language/era/([^/]+)/[^/]*$")).Success)
                Send(res, 200, "application/json", Topics(m.Groups[1].Value));
            else if (req.HttpMethod == "GET" && (m = Regex.Match(path, @"^/ixvenex/question/get/topic/era/level/([^/]+)/[^/]*/([^/]+)$")).Success)
            {
                var level = JsonNode.Parse(ReadText("questions.json"))[m.Groups[1].Value]?[m.Groups[2].Value];
                if (level == null) Send(res, 404, "text/plain", "Not found");
                else Send(res, 200, "application/json", level.ToJsonString());
            }
            else if (req.HttpMethod == "GET" && (m = Regex.Match(path, @"^/(tune)/([\w.-]+\.mp3)$|^/(img)/([\w.-]+\.png)$")).Success)
            {
                var file = Path.Combine(dataDir, m.Groups[1].Value + m.Groups[3].Value, m.Groups[2].Value + m.Groups[4].Value);
                if (!File.Exists(file)) Send(res, 404, "text/plain", "Not found");
                else Send(res, 200, m.Groups[1].Success ? "audio/mpeg" : "image/png", File.ReadAllBytes(file));
            }
            else if (req.HttpMethod == "GET" && (m = Regex.Match(path, @"^/data/([^/]+)\.json$")).Success)
            {
                string json;
                lock (devices)
                    json = devices.TryGetValue(m.Groups[1].Value, out var d) ? JsonSerializer.Serialize(d) : "null";
                Send(res, 200, "application/json", json);
            }
            else if (req.HttpMethod == "PUT" && (m = Regex.Match(path, @"^/data/([^/]+)/([^/]+)\.json$")).Success)
            {
                string body;
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                string value;
                try { value = JsonSerializer.Deserialize<string>(body); }
                catch (JsonException) { Send(res, 400, "text/plain", "Body must be a JSON string"); return; }
                lock (devices)
                {
                    if (!devices.TryGetValue(m.Groups[1].Value, out var d))
                        devices[m.Groups[1].Value] = d = new Dictionary<string, string>();
                    d[m.Groups[2].Value] = value;
                }
                Send(res, 200, "application/json", body);
            }
            else
                Send(res, 404, "text/plain", "Not found");
        }
        catch (Exception e)
        {
            try { Send(res, 500, "text/plain", e.Message); } catch (Exception) { }
        }
    }

    // Recomputes the game's HmacSHA512 signature (see CrudUtil.encryptedVal) from this request.
    static bool IsSigned(HttpListenerRequest req)
    {
        var auth = req.Headers["Authorization"];
        var date = req.Headers["Date"];
        if (auth == null || date == null || !auth.StartsWith(AuthPrefix)) return false;
        var rest = auth.Substring(AuthPrefix.Length);
        int colon = rest.LastIndexOf(':');
        if (colon < 0) return false;
        string random = rest.Substring(0, colon), hash = rest.Substring(colon + 1);
        var uri = req.Url;
        var toSign = "GET\n" + uri.Scheme + "\n" + uri.Host + ":" + uri.Port + "\n" + uri.AbsolutePath + "\n"
            + AppId + "\n" + random + "\n" + date + "\n";
        using var hmac = new HMACSHA512(Encoding.ASCII.GetBytes(Secret));
        var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(toSign)));
        return CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(hash));
    }

    string Topics(string languageId)
    {
        var result = new JsonArray();
        foreach (var topic in JsonNode.Parse(ReadText("topics.json"))["topics"].AsArray())
        {
            if (topic["languageId"].ToString() != languageId) continue;
            var t = topic.DeepClone().AsObject();
            t.Remove("languageId");
            result.Add(t);
        }
        return new JsonObject { ["topics"] = result }.ToJsonString();
    }

    string ReadText(string name) => File.ReadAllText(Path.Combine(dataDir, name)).Replace("{server}", BaseUrl);

    static void Send(HttpListenerResponse res, int status, string contentType, string text) =>
        Send(res, status, contentType, Encoding.UTF8.GetBytes(text));

    static void Send(HttpListenerResponse res, int status, string contentType, byte[] body)
    {
        res.StatusCode = status;
        res.ContentType = contentType;
        res.ContentLength64 = body.Length;
        res.OutputStream.Write(body);
        res.Close();
    }
}
