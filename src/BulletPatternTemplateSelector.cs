/*
 * Maps a difficulty's pattern index to one of several bullet-pattern assets, and declares the
 * per-bullet settings a pattern uses: sprite, collision radius, rotation, tag and bounce.
 */
using UnityEngine;

[System.Serializable]
public class BulletPatternTemplateSelector
{
    [SerializeField] private BulletPatternTemplate[] _bulletPatterns;
    private BulletPatternTemplate GetPattern(int index)
    {
        // An index at or beyond the array length, or no array, gives null rather than an
        // exception.
        if(_bulletPatterns == null || _bulletPatterns.Length <= index)
        {
            return null;
        }
        int capped = Mathf.Min(index, _bulletPatterns.Length);
        return _bulletPatterns[capped];
    }

    public BulletPatternTemplate GetPattern(DifficultyTemplate difficulty)
    {
        return GetPattern(difficulty.BulletPatternIndex);
    }
}

[System.Serializable]
public class BulletPatternBulletTemplate
{
    public Sprite Art;
    public float CollisionRadius;
    public bool RotateToFace;
    public float RotationOverTime;
    [Tooltip("For some spellcard effects, possibly")]
    public string Tag;
    public bool Bounce;
}
