using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random picks for lists and arrays. Being in the global namespace, these win over System.Linq's
/// Shuffle, which would return a shuffled copy and leave the list as it was.
/// </summary>
public static class CollectionUtils
{
    /// <summary>
    /// Throws on an empty list, like indexing it would.
    /// </summary>
    public static T RandomElement<T>(this IList<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Shuffles in place (Fisher-Yates).
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }
}
