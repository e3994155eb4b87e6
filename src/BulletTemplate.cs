/*
 * Describes a bullet asset: its prefab, sprite and explosion, rotation on spawn and update,
 * movement flags such as homing, acceleration and gravity, knockback direction, and damage-zone
 * behaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Bullet Template", menuName = "*** Schema/Bullet Template", order = 9999)]
public class BulletTemplate : ScriptableObject
{
    [Header("Art")]
    public Bullet BulletPrefab;
    public Sprite Sprite;
    public GameObject ExplosionPrefab;

    public bool RotateTowardsFacingOnSpawn;
    public bool RotateTowardsFacingOnUpdate;

    [Space]
    public bool Homing;

    public bool Decelerating;
    public bool Accelerating;
    public bool UseGravity;

    [Space]
    public float AccelerateHangTime;

    [Space]
    [Tooltip("Most bullets just repel from patchy as it's not fun being blindsided by bullet bounce")]
    public bool AlwaysKnockbackDownwards;

    [Space]
    public bool DamageZone;
    /// <summary>
    /// Used together with DamageZone; defaults to half a second.
    /// </summary>
    public float DamageZoneResetTime = 0.5f;
}
