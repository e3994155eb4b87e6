// Stand-in for Unity's screen settings (Screen, Resolution, Cursor, QualitySettings, ScreenCapture):
// they keep what is set; nothing is shown.
using System.IO;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        static int s_Width = 1920;
        static int s_Height = 1080;

        public static int width => s_Width;
        public static int height => s_Height;
        public static bool fullScreen { get; set; } = true;

        // the display modes of a plain 16:9 monitor, smallest first as Unity lists them
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class ScreenCapture
    {
        // nothing is drawn, so the capture is a blank 1x1 placeholder image
        static readonly byte[] s_BlankPng = System.Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC");

        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, s_BlankPng);
        }
    }
}
