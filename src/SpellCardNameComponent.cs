/// <summary>
/// Lists the name parts a spell card can take, such as elements and Sign.
/// </summary>
public enum SpellCardNameComponent {
    Fire,
    Water,
    Wood,
    Metal,
    Earth,
    Sun,
    Moon,
    Sign
}
