using System.Collections.Generic;
using UnityEngine;

public class HasAchievementsUI : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _targets;

    /// <summary>
    /// Runs on every enable, so the targets follow the current state each time the object is shown.
    /// </summary>
    [Tooltip("If invert is true, show this when there are NOT achievements in this build")]
    [SerializeField]
    private bool _invert;

    private void OnEnable()
    {
        if (_targets == null)
        {
            return;
        }

        foreach (var g in _targets)
        {
            if (_invert)
            {
                g.SetActiveIfExists(!SteamAchievements.HasAchievements);
            }
            else
            {
                g.SetActiveIfExists(SteamAchievements.HasAchievements);
            }
        }
    }
}
