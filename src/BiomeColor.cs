/// <summary>
/// Three single colours, three two-colour pairs and an any option.
/// </summary>
public enum BiomeColor
{
    RED,
    GREEN,
    BLUE,
    RED_OR_GREEN,
    RED_OR_BLUE,
    GREEN_OR_BLUE,
    ANY
}
