// Stand-in for Unity's Application: the save folder (env GAME_DATA_DIR, else a fixed folder under
// the user's home), Quit (ends Engine.Run), OpenURL (logged; the browser is another program).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static bool s_Quit;

        public static bool isEditor { get; set; }

        public static bool isPlaying { get { return true; } }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "unity-game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void Quit()
        {
            s_Quit = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }
}
