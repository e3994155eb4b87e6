/*
 * Each time this component is enabled, it turns every target on when SteamAchievements reports
 * achievements and off otherwise, and _invert reverses this so the targets show only in builds
 * without achievements. A null list does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class HasAchievementsUI : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _targets;

    [Tooltip("If invert is true, show this when there are NOT achievements in this build")]
    [SerializeField]
    private bool _invert;

    private void OnEnable()
    {
        if (_targets == null)
        {
            return;
        }

        foreach (var target in _targets)
        {
            if (_invert)
            {
                target.SetActiveIfExists(!SteamAchievements.HasAchievements);
            }
            else
            {
                target.SetActiveIfExists(SteamAchievements.HasAchievements);
            }
        }
    }
}
