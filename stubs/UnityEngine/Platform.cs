// Stand-in for the engine's platform services (UnityEngine): Debug, Application, Screen, SystemInfo, Input, Handheld, the Android bridge, GUILayout.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Each message is one line on standard output.</summary>
    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(prefix + text.Replace("\r\n", " | ").Replace('\n', ' ').Replace('\r', ' '));
        }

        public static void Log(object message) { Write("", message); }

        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }

        public static void LogWarning(object message) { Write("Warning: ", message); }

        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogException(Exception exception) { Write("Exception: ", exception); }

        /// <summary>
        /// Draws nothing here, unlike Unity, which shows the line in the Scene view for one frame.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        /// <summary>
        /// Always Android here, unlike Unity, which reports the platform actually running, such as
        /// an editor on the desktop.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isPlaying { get { return true; } }

        public static string identifier { get { return "com.example.game"; } }

        /// <summary>Engine.DataPath, created when asked for.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.DataPath);
                return Engine.DataPath;
            }
        }

        public static NetworkReachability internetReachability { get { return Engine.Reachability; } }

        /// <summary>
        /// Only logs the address here, while Unity opens it in the device's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        /// <summary>Sets Engine.QuitRequested; the host ends its loop.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at a 1080 by 1920 portrait screen here, unlike Unity, where width and height
        /// follow the real display or window.
        /// </summary>
        public static int width { get { return 1080; } }

        public static int height { get { return 1920; } }

        /// <summary>-1: never sleep; -2: the system setting.</summary>
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Android device"; } }

        /// <summary>A random id kept in the data folder, so it is stable per data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        /// <summary>True during the frame after Engine.PressKey(key).</summary>
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
    }

    public static class Handheld
    {
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }

    /// <summary>The device's Java side, answered by a stand-in: android.os.Build$VERSION.SDK_INT is 28.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        internal AndroidJavaObject(string className) { this.className = className; }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (className == "android.os.Build$VERSION" && fieldName == "SDK_INT")
                return (FieldType)(object)28;
            return default(FieldType);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class GUILayout
    {
        public static void Label(string text) { Engine.GuiLabels.Add(text); }
    }
}
