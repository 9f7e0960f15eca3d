// Stand-in for UnityEngine.Application (Unity is not on this machine).
using System;
using System.IO;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer = 13, Android = 11, IPhonePlayer = 8 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
        Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        /// A folder under the user's home (UNITY_PERSISTENT_DATA_PATH overrides it); created on first use.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "FightGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string version { get { return "1"; } }
        public static string identifier { get { return "com.fightgame"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always English in this stub, unlike Unity, which reports the operating system's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static void Quit() { Engine.Quit(); }
        /// <summary>
        /// Only logs the address in this stub; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }
}
