// Stand-in for the Unity engine's services: PlayerPrefs (written through to a file in
// persistentDataPath), Application, JsonUtility (System.Text.Json), WWW (a real HTTP GET that honours
// http_proxy) and Social (keeps each leaderboard's best score in a file beside PlayerPrefs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>
        /// The GAME_DATA_PATH environment variable, else a folder in the user's local data folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "arena-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Settable: the host's `net off` and the tests take the connection away.
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Prints the URL instead of opening it, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("open URL: " + url);
        }
    }

    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Reset()
        {
            loadedFrom = null;
        }

        private static Store Data
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom)) : new Store();
                }
                return store;
            }
        }

        private static void Set<T>(Dictionary<string, T> table, string key, T value)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
            table[key] = value;
            // Every Set writes the whole store to the file at once, unlike Unity, which keeps
            // changes in memory until PlayerPrefs.Save or quitting.
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store));
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(Data.ints, key, value);
        public static void SetString(string key, string value) => Set(Data.strings, key, value);
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        /// <summary>
        /// Public properties are written too, unlike Unity's JsonUtility, which serializes only
        /// fields.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) =>
                JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(options) { WriteIndented = prettyPrint });
    }

    /// <summary>
    /// Fetches its URL when made, so it is done by the time a coroutine yields it.
    /// </summary>
    public class WWW
    {
        public string error;
        public string text;
        public byte[] bytes;

        public WWW(string url)
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            HttpClientHandler handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy) };
            if (handler.UseProxy)
                handler.Proxy = new WebProxy(proxy);
            try
            {
                using HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                HttpResponseMessage response = client.GetAsync(url).Result;
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                text = Encoding.UTF8.GetString(bytes);
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
    }

    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                callback(true);
            }
        }

        private static Dictionary<string, long> best;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "Leaderboards.json");

        public static ILocalUser localUser { get; } = new LocalUser();

        internal static void Reset()
        {
            best = null;
        }

        private static Dictionary<string, long> Best =>
                best ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, long>>(File.ReadAllText(FilePath)) : new Dictionary<string, long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Best.TryGetValue(board, out long old) || score > old)
            {
                best[board] = score;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(best));
            }
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine(Best.Count == 0 ? "leaderboard: no scores" : "leaderboard: " + string.Join(", ", best.Select(b => b.Key + " " + b.Value)));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

// AdsManager names this namespace; nothing in it is called.
namespace UnityEngine.SceneManagement
{
}
