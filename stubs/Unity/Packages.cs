// Stand-in for Unity's modules and packages that the game uses (not the packages themselves): audio
// mixers, UI events, scene loading, TextMeshPro, web requests and a plain sign-in service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Audio
{
    /// <summary>Keeps the values given to SetFloat.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and nothing is returned here, while Unity's SetFloat returns a bool
        /// that is false when the mixer exposes no parameter of that name.
        /// </summary>
        public void SetFloat(string name, float value) => values[name] = value;

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer audioMixer) => this.audioMixer = audioMixer;

        public AudioMixer audioMixer { get; }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame, the scene the host registered under this index replaces the current one.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction listeners;

        public void AddListener(UnityAction call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> listeners;

        public void AddListener(UnityAction<T0> call) => listeners += call;
        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    /// <summary>A blank picture: there is no art.</summary>
    public class Image : Behaviour { }
}

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Underline = 4 }

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public FontStyles fontStyle = FontStyles.Normal;
    }

    public class TMP_InputField : Behaviour
    {
        public string text = "";

        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
    }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Real HTTP, finished before the next frame; with the network off it fails to connect. The
    /// setting GAME_SERVER_URL, when set, replaces the scheme, host and port of every request's address.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly HttpRequestMessage request;

        private UnityWebRequest(HttpMethod method, string url)
        {
            var uri = new UriBuilder(url);
            if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") is string server && server != "")
            {
                var target = new Uri(server);
                uri.Scheme = target.Scheme;
                uri.Host = target.Host;
                uri.Port = target.Port;
            }
            request = new HttpRequestMessage(method, uri.Uri);
        }

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri);

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var webRequest = new UnityWebRequest(HttpMethod.Post, uri);
            webRequest.request.Content = new StringContent(postData, Encoding.UTF8, contentType);
            return webRequest;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                if (Application.internetReachability == NetworkReachability.NotReachable) throw new HttpRequestException();
                using HttpResponseMessage response = client.Send(request);
                downloadHandler.text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is IOException)
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host";
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() => request.Dispose();
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation { }
}

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        /// <summary>
        /// This stub returns a finished task and initializes nothing, while Unity's InitializeAsync
        /// sets up the services and can fail.
        /// </summary>
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}

namespace Unity.Services.Authentication
{
    /// <summary>
    /// A plain sign-in stand-in: anonymous sign-in succeeds while the network is up and gives the
    /// install one player ID, kept in a file under persistentDataPath.
    /// </summary>
    public class AuthenticationService
    {
        private static AuthenticationService instance;
        private readonly string folder = Application.persistentDataPath;

        public static AuthenticationService Instance =>
            instance != null && instance.folder == Application.persistentDataPath ? instance : instance = new AuthenticationService();

        public bool IsSignedIn { get; private set; }
        public string PlayerId { get; private set; }

        public Task SignInAnonymouslyAsync()
        {
            // With the network off this stub returns a completed task and leaves IsSignedIn false,
            // while Unity's SignInAnonymouslyAsync fails with an exception.
            if (Application.internetReachability == NetworkReachability.NotReachable) return Task.CompletedTask;
            string file = Path.Combine(folder, "player_id");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            }
            PlayerId = File.ReadAllText(file);
            IsSignedIn = true;
            return Task.CompletedTask;
        }
    }
}
