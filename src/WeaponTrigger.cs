/// <summary>
/// Enum of weapon trigger conditions: None, or on kill, proc or crit.
/// </summary>
public enum WeaponTrigger
{
    None,

    OnKill,

    OnProc,

    OnCrit
}
