// Plain stand-in of the Unity engine (not Unity's code): Time on the host's clock, Debug to the
// console with errors counted, Application and SystemInfo as the host sets them, attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        private static float _fixedDeltaTime = 0.02f;

        public static float timeScale = 1f;

        public static float time { get { return (float)(Engine.inFixedStep ? Engine.fixedTime : Engine.time); } }
        public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : Engine.deltaTime; } }
        public static float unscaledDeltaTime { get { return Engine.unscaledDeltaTime; } }

        public static float fixedDeltaTime
        {
            get { return _fixedDeltaTime; }
            set { _fixedDeltaTime = value; }
        }
    }

    public static class Debug
    {
        internal static readonly List<string> errors = new List<string>();

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            errors.Add(Convert.ToString(message));
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            LogError(exception);
        }
    }

    public static class Application
    {
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(dataPath, "StreamingAssets"); } }
        public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "StandInPersistentData");
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage
        {
            // Only Chinese or English comes back, chosen from the current UI culture; Unity
            // reports many more languages.
            get { return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.Chinese : SystemLanguage.English; }
        }
        public static int targetFrameRate = -1;
    }

    public static class SystemInfo
    {
        public static string deviceModel = "Stand-in Device";
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }






    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        /// <summary>
        /// Only the one-type constructor exists here; Unity's attribute also takes two or three
        /// types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

}
