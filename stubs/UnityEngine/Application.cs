// Stand-in for UnityEngine's application-level statics: Application, Screen, Time, Input,
// ScreenCapture, the IMGUI label types (which draw nothing) and the [SerializeField] attribute.
using System;
using System.IO;
using Stubs;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        internal static int frameRate = -1;

        /// <summary>Each frame advances game time by 1 / targetFrameRate (0.02 s when not set).</summary>
        public static int targetFrameRate
        {
            set { frameRate = value; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static string productName { get { return "Game"; } }

        public static string persistentDataPath { get { return Runtime.PersistentDataPath; } }

        /// <summary>Quits on the next frame: OnApplicationQuit goes to every behaviour and the
        /// session ends.</summary>
        public static void Quit()
        {
            Runtime.Later(1, Runtime.Quit);
        }

        /// <summary>Records the address in Runtime.OpenedUrls; opens nothing.</summary>
        public static void OpenURL(string url)
        {
            Runtime.OpenedUrls.Add(url);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width { get { return 720; } }

        public static int sleepTimeout { set { } }
    }

    public static class Time
    {
        /// <summary>The fixed step of a frame.</summary>
        public static float deltaTime { get { return (float)Runtime.StepSeconds; } }

        /// <summary>Game time since the runtime was reset.</summary>
        public static float time { get { return (float)Runtime.time; } }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        /// <summary>True during the frame after the host's key command.</summary>
        public static bool GetKey(KeyCode key)
        {
            return Runtime.keysNow.Contains(key);
        }

        /// <summary>True for button 0 during the frame after the host's click or press.</summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Runtime.mouseDownNow;
        }
    }

    public static class ScreenCapture
    {
        static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        /// <summary>Writes a blank 1 x 1 PNG at Application.persistentDataPath/filename.</summary>
        public static void CaptureScreenshot(string filename)
        {
            Directory.CreateDirectory(Runtime.PersistentDataPath);
            File.WriteAllBytes(Path.Combine(Runtime.PersistentDataPath, filename), blankPng);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class GUIStyleState
    {
        public Color textColor { set { } }
    }

    public class GUIStyle
    {
        readonly GUIStyleState normalState = new GUIStyleState();

        public GUIStyleState normal { get { return normalState; } }

        public int fontSize { set { } }
    }

    public class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        /// <summary>Draws nothing: there is no screen.</summary>
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }
    }
}
