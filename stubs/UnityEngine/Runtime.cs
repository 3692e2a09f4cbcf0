// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): time, input, screen,
// stored preferences and scene loading, with only the members that the game, the example and the
// tests call. Written from those calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>One fixed step.</summary>
        public static float deltaTime => 0.02f;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum KeyCode { Q, W }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Screen
    {
        public static int width => 800;
        public static int height => 600;
    }

    /// <summary>Keys and touches given through Engine count during the one step that follows.</summary>
    public static class Input
    {
        internal static List<KeyCode> keysUp = new List<KeyCode>();
        internal static List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Count;

        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Application
    {
        public static int loadedLevel => 0;

        public static void LoadLevel(int index)
        {
            SceneManagement.SceneManager.LoadScene(index);
        }
    }

    /// <summary>Held in memory for the run, across scene loads.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static void SetString(string key, string value) { values[key] = value; }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static void DeleteAll() { values.Clear(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>There is one scene, the one given to Engine.Start; it is built again at the end of the step.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.loadPending = true;
        }
    }
}
