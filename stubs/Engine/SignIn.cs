// Stand-ins for the Facebook SDK and the Firebase SDK (not the real sign-in services): a login always succeeds with the token
// that QUISICAL_FB_TOKEN names (default "quisical-player"), and Firebase signs in a user whose id follows from that token.
using System.Security.Cryptography;
using System.Text;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
        string Error { get; }
    }

    public static class FB
    {
        class LoginResult : ILoginResult
        {
            public AccessToken AccessToken { get; set; }
            public string Error => null;
        }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
        public static void ActivateApp() { }
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var token = Environment.GetEnvironmentVariable("QUISICAL_FB_TOKEN");
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = string.IsNullOrEmpty(token) ? "quisical-player" : token };
            callback?.Invoke(new LoginResult { AccessToken = AccessToken.CurrentAccessToken });
        }
    }
}

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
    }
}

namespace Firebase.Auth
{
    public class Credential
    {
        internal string token;
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken) => new Credential { token = accessToken };
    }

    public class FirebaseUser
    {
        public string UserId { get; internal set; }
    }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();
        public FirebaseUser CurrentUser { get; private set; }
        public void SignOut() => CurrentUser = null;

        /** Completes off the main thread, as the SDK does; the user id is a hash of the Facebook token. */
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential) => Task.Run(() =>
        {
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(credential.token)));
            return CurrentUser = new FirebaseUser { UserId = "fb" + hash.Substring(0, 20).ToLowerInvariant() };
        });
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string name, value;
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
    }

    /** Keeps each event logged with its parameters. */
    public static class FirebaseAnalytics
    {
        public static readonly List<(string name, Parameter[] parameters)> logged = new List<(string, Parameter[])>();
        public static void LogEvent(string name) => logged.Add((name, new Parameter[0]));
        public static void LogEvent(string name, params Parameter[] parameters) => logged.Add((name, parameters));
    }
}
