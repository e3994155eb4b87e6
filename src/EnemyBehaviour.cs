/// <summary>
/// Lists the enemy movement or attack behaviours, including script-controlled and despawn.
/// </summary>
public enum EnemyBehaviour  {
    Charge,
    Danmaku,
    ScriptControlled,
    SineWave,
    MeilingDash,
    Despawn
}
