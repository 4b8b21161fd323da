// Stand-in for the Unity engine (not Unity): log, keys, saved preferences and the application.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute
    {
    }

    public static class Debug
    {
        // Standard output is the screen; the log goes to standard error.
        public static void Log(object message)
        {
            System.Console.Error.WriteLine(message);
        }
    }

    public enum KeyCode
    {
        A,
        C,
        D,
        H,
        S,
        W
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return Engine.Pressed(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.Pressed(key);
        }
    }

    // Kept across runs in a file of key=value lines under Application.persistentDataPath.
    public static class PlayerPrefs
    {
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, int> Read()
        {
            return File.Exists(FilePath)
                ? File.ReadAllLines(FilePath).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
                : new Dictionary<string, int>();
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Read().TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(pair => $"{pair.Key}={pair.Value}"));
        }
    }

    public static class Application
    {
        private static string dataPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "DiePuzzle");

        // The player's data folder (~/.local/share/DiePuzzle); a test sets its own.
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath).FullName;
            set => dataPath = value;
        }

        // Set by Quit: the player stops.
        public static bool quitRequested { get; private set; }

        public static void Quit()
        {
            quitRequested = true;
        }
    }
}
