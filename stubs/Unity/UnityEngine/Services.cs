// Stand-in for Unity's engine services: Time, Debug (to the console), Application, Screen
// (1080x1920), QualitySettings, PlayerPrefs (kept in a JSON file under persistentDataPath, which the
// environment variable DLIF_DATA_PATH sets), Resources, Input (a touch screen and the back key, fed
// by the host) and the attributes the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }

        internal static void Advance(float seconds)
        {
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            deltaTime = 0;
            time = 0;
        }
    }

    public static class Debug
    {
        /// <summary>When false, Log and LogWarning stay silent (the example's console shows only the game).</summary>
        public static bool Verbose = true;

        public static void Log(object message)
        {
            if (Verbose)
            {
                Console.Error.WriteLine("[log] " + message);
            }
        }

        public static void LogWarning(object message)
        {
            if (Verbose)
            {
                Console.Error.WriteLine("[warning] " + message);
            }
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("[error] " + message);
        }

        public static void LogException(Exception e)
        {
            Console.Error.WriteLine("[exception] " + e);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Always Android, whatever machine runs the program.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>URLs opened, in order, for the host to read.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("DLIF_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DontLetItFall");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("[open url] " + url);
        }

        public static void Quit()
        {
            // Saves the prefs, as Unity does when quitting, then only sets a flag for the host
            // instead of ending the program.
            PlayerPrefs.Save();
            StandIn.Host.QuitRequested = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 0;
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>Key-value store written to PlayerPrefs.json by Save and read back at the next start.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_Values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        /// <summary>Each value is kept with its type's letter in front: s for string, i for int.</summary>
        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetString(string key, string value) => Values[key] = "s" + value;
        public static void SetInt(string key, int value) => Values[key] = "i" + value;

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : defaultValue;
        }

        /// <summary>
        /// Only this call and Application.Quit write the file, so after Reset drops the cache,
        /// changes made since the last save are lost when the file is read again.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        internal static void Reset()
        {
            s_Values = null;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    /// <summary>Text assets from the Resources folder beside the program; other assets as the host registered them.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
                if (Directory.Exists(folder))
                {
                    // Any extension matches, and if several files share the name, the first one
                    // Directory.GetFiles returns wins; the asset's name is the last part of the
                    // path.
                    foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                    {
                        return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                    }
                }
                return null;
            }
            return StandIn.Host.FindResource(path) as T;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>One finger and the back key; the host presses, moves and releases through the stand-in calls.</summary>
    public static class Input
    {
        private static bool s_Down;
        private static bool s_Up;
        private static bool s_Back;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 and Escape can report true, and each flag stays set from the host's call
        /// until EndFrame clears it.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && s_Back;

        public static void StandIn_Press(Vector2 position)
        {
            mousePosition = position;
            s_Down = true;
        }

        public static void StandIn_Move(Vector2 position)
        {
            mousePosition = position;
        }

        public static void StandIn_Release()
        {
            s_Up = true;
        }

        public static void StandIn_Back()
        {
            s_Back = true;
        }

        internal static void EndFrame()
        {
            s_Down = false;
            s_Up = false;
            s_Back = false;
        }

        internal static void Reset()
        {
            EndFrame();
        }
    }

    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is dropped; Unity's HeaderAttribute keeps it in a header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0,
        BeforeSceneLoad = 1
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }

        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }
    }
}
