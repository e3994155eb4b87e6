/*
 * Picks a bullet-pattern event asset by a difficulty's pattern index, and defines that asset as
 * inspector-set data: a bullet tag, a trigger time, optional speed, direction and tag changes,
 * particles, several named trigger flags, a sound and an animator trigger name. Both types only
 * hold and return data; other code reads the fields.
 */
using UnityEngine;

[System.Serializable]
public class BulletPatternEventSelector
{
    [SerializeField] private BulletPatternEventTemplate[] _bulletPatterns;
    private BulletPatternEventTemplate GetEvent(int index)
    {
        // A missing array or an index equal to or past the length yields null instead of throwing;
        // with three patterns, index 3 returns null.
        if(_bulletPatterns == null || _bulletPatterns.Length <= index)
        {
            return null;
        }
        int capped = Mathf.Min(index, _bulletPatterns.Length);
        return _bulletPatterns[capped];
    }

    /// <summary>
    /// The lookup index comes only from the difficulty's BulletPatternIndex.
    /// </summary>
    public BulletPatternEventTemplate GetEvent(DifficultyTemplate difficulty)
    {
        return GetEvent(difficulty.BulletPatternIndex);
    }
}

[CreateAssetMenu(fileName = "New Bullet Event Template", menuName = "*** Schema/Bullet Event Template", order = 9999)]
public class BulletPatternEventTemplate : ScriptableObject
{
    public string BulletTag;
    public float TriggerTime;

    [Space]
    public bool DoChangeSpeed;
    public float EndSpeed;
    public float LerpTime;

    public bool DoRandomiseDirection;

    [Space]
    public bool DoChangeTag;
    public string NewTag;

    [Space]
    public GameObject ParticlesOnOwner;

    [Space]
    public bool MeilingTrigger = false;
    
    [Space]
    public bool SakuyaTrigger = false;
    public BulletPatternBulletTemplate SakuyaKnifeBulletTemplate;
    public BulletPatternPulse SakuyaKnifePulse;
    
    [Space]
    public bool FlandreTrigger = false;

    [Space]
    public bool RumiaTrigger = false;
    public bool RumiaCanHomeTowards;

    public AudioClip Sfx;
    public string AnimatorTrigger;
}
