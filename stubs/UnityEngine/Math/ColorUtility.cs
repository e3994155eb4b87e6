// Stand-in for Unity's UnityEngine.ColorUtility: colours as HTML hex strings.
namespace UnityEngine
{
    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
            => $"{ToByte(color.r):X2}{ToByte(color.g):X2}{ToByte(color.b):X2}";

        private static int ToByte(float c) => (int)System.Math.Round(Mathf.Clamp01(c) * 255f);
    }
}
