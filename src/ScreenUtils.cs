using System.Collections.Generic;
using UnityEngine;

public static class ScreenUtils
{
    /// <summary>
    /// The display's resolutions at least minimumWidth wide, each size once (refresh rates are
    /// dropped), smallest first or, with largestFirst, largest first.
    /// </summary>
    public static List<Resolution> GetResolutions(int minimumWidth, bool largestFirst)
    {
        List<Resolution> resolutions = new List<Resolution>();
        foreach (Resolution resolution in Screen.resolutions)
        {
            if (resolution.width >= minimumWidth && !resolutions.Exists(x => x.width == resolution.width && x.height == resolution.height))
            {
                resolutions.Add(resolution);
            }
        }

        resolutions.Sort((a, b) => a.width != b.width ? a.width.CompareTo(b.width) : a.height.CompareTo(b.height));
        if (largestFirst)
        {
            resolutions.Reverse();
        }
        return resolutions;
    }
}
