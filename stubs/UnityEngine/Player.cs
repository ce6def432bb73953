// Stand-in for Unity's player services: time, input, log, application, coroutines, saved preferences, resources and web requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    public enum KeyCode
    {
        Escape,
    }

    public enum LogType
    {
        Log,
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal bool done;
    }

    public sealed class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 and read-only here; Unity's fixedDeltaTime defaults to 0.02 but can be
        /// set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }

        internal static void Reset()
        {
            timeScale = 1f;
            time = deltaTime = realtimeSinceStartup = 0f;
        }
    }

    public static class Input
    {
        public static bool GetButtonDown(string buttonName)
        {
            return Engine.input.Contains(buttonName);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.input.Contains(key.ToString());
        }
    }

    public static class Debug
    {
        /// <summary>
        /// A plain field that stays true unless code sets it; Unity's is read-only and false in
        /// release players.
        /// </summary>
        public static bool isDebugBuild = true;

        public static void Log(object message)
        {
            Console.WriteLine(message);
            // Listeners always get an empty stack trace here, where Unity passes the call's stack
            // trace.
            Application.logMessageReceived?.Invoke(message?.ToString(), "", LogType.Log);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static LogCallback logMessageReceived;

        public static void OpenURL(string url)
        {
            // Only prints the address; no browser is opened as in Unity.
            Console.WriteLine("[url] " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("[quit]");
            Engine.QuitRequested = true;
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.RequestLoad(name);
        }
    }

    // Values kept in memory and, where the host names a file, in that file: a line a key.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        internal static void Open(string path)
        {
            file = path;
            values.Clear();
            if (file != null && File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    var tab = line.IndexOf('\t');
                    values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out var value) && int.TryParse(value, out var number) ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            if (file != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                // The file is rewritten on every set, whereas Unity writes preferences to disk on
                // quit or PlayerPrefs.Save.
                File.WriteAllLines(file, values.Select(pair => pair.Key + "\t" + pair.Value));
            }
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.resources.TryGetValue(path, out var resource) ? resource : null;
        }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task fetch;

        public string url { get; }
        public string error { get; private set; }
        public bool isDone { get { return fetch.IsCompleted; } }

        public WWW(string url)
        {
            this.url = url;
            fetch = Fetch();
        }

        async Task Fetch()
        {
            try
            {
                using (var response = await client.GetAsync(url))
                {
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
