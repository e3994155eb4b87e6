public enum WeaponEffect
{
    // (used as default)
    None, 

    // (e.g., Wendigo)
    Frost,

    // (e.g., Pyromancer)
    Burn,

    // (e.g., Cancerous Spizzer)
    Poison,

    // (e.g., Cobalt blade)
    Sweep
}
