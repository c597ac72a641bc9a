/// <summary>
/// Three colour values: red, green and blue.
/// </summary>
public enum ControllerColor
{
	RED,
	GREEN,
	BLUE
}
