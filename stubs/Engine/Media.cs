// Stand-in for the Unity engine (not Unity): audio (no sound is made; time runs with the frames), WWW and UnityWebRequest over HttpClient.
using System.Text;
using NLayer;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        readonly Func<(AudioDataLoadState, float)> source;
        (AudioDataLoadState state, float length) known = (AudioDataLoadState.Loading, 0f);

        /** A clip of that length, already loaded (the host's blank clips). */
        public AudioClip(string name, float length)
        {
            // Unity's AudioClip has no public constructor; clips there come from AudioClip.Create
            // or loaded assets.
            this.name = name;
            known = (AudioDataLoadState.Loaded, length);
        }

        internal AudioClip(string name, Func<(AudioDataLoadState, float)> source)
        {
            this.name = name;
            this.source = source;
        }

        AudioDataLoadState Poll()
        {
            if (known.state == AudioDataLoadState.Loading && source != null) known = source();
            return known.state;
        }

        public AudioDataLoadState loadState => Poll();
        public float length => Poll() == AudioDataLoadState.Loaded ? known.length : 0f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float time;
        bool playing;
        /** One-shot effects still sounding, by clip, with the time they have left. */
        public readonly List<(AudioClip clip, float left)> oneShots = new List<(AudioClip, float)>();

        public bool isPlaying => playing;
        public void Play() { if (clip != null) playing = true; }
        public void Pause() => playing = false;
        public void Stop() { playing = false; time = 0f; }
        /// <summary>
        /// Here the clip is only recorded with its full length as time left. Unity's AudioSource
        /// exposes no list of one-shots.
        /// </summary>
        public void PlayOneShot(AudioClip effect) { if (effect != null) oneShots.Add((effect, effect.length)); }

        internal void Advance(float dt)
        {
            oneShots.RemoveAll(s => s.left <= 0f);
            for (int i = 0; i < oneShots.Count; i++) oneShots[i] = (oneShots[i].clip, oneShots[i].left - dt);
            if (!playing || clip == null || clip.loadState != AudioDataLoadState.Loaded) return;
            time += dt;
            if (time < clip.length) return;
            if (loop) time %= Math.Max(clip.length, 0.001f);
            else Stop();
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<(byte[] body, string error)> request;
        readonly string url;
        AudioClip clip;

        public WWW(string url) : this(url, null, null) { }

        /** GET, or POST when data is given; header values go out as written. */
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) message.Content = new ByteArrayContent(postData);
            foreach (var h in headers ?? new Dictionary<string, string>())
                message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            request = Send(message);
        }

        static async Task<(byte[], string)> Send(HttpRequestMessage message)
        {
            try
            {
                using var response = await http.SendAsync(message);
                var body = await response.Content.ReadAsByteArrayAsync();
                int status = (int)response.StatusCode;
                return (body, status >= 400 ? status + " " + response.ReasonPhrase : null);
            }
            catch (Exception e) { return (new byte[0], e.Message); }
        }

        public bool isDone => request.IsCompleted;
        public string error => isDone ? request.Result.error : null;
        public byte[] bytes => isDone ? request.Result.body : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        /** Nothing native is held here to release. */
        public void Dispose() { }

        /** Loading until the download ends, then Loaded with the MP3's length, or Failed. */
        public AudioClip audioClip => clip ??= new AudioClip(Path.GetFileName(url), () =>
        {
            if (!isDone) return (AudioDataLoadState.Loading, 0f);
            if (error != null) return (AudioDataLoadState.Failed, 0f);
            try
            {
                using var mp3 = new MpegFile(new MemoryStream(bytes));
                var seconds = (float)mp3.Duration.TotalSeconds;
                return seconds > 0 ? (AudioDataLoadState.Loaded, seconds) : (AudioDataLoadState.Failed, 0f);
            }
            catch { return (AudioDataLoadState.Failed, 0f); }
        });
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here gives up after 30 seconds, while Unity's UnityWebRequest has no
        /// timeout unless its timeout property is set.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly HttpMethod method;
        readonly string url, body;

        UnityWebRequest(HttpMethod method, string url, string body) { this.method = method; this.url = url; this.body = body; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri, null);
        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(HttpMethod.Put, uri, bodyData);

        public string error { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Send() };

        async Task Send()
        {
            try
            {
                var message = new HttpRequestMessage(method, url);
                if (body != null) message.Content = new StringContent(body, Encoding.UTF8);
                using var response = await http.SendAsync(message);
                responseCode = (long)response.StatusCode;
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; }
        }

        /// <summary>
        /// Dispose does nothing in this stub, whereas Unity's releases the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
