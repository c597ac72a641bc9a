// Stand-in for TextMesh Pro's UI text component: holds the text and the look the game sets; nothing is
// drawn (the host prints `text` when it shows the screen). The TMPro enums live in the game's
// LanviRa/global_enums.cs.
namespace TMPro
{
	/// <summary>A UI text: its string, font size and how many characters show; color and enabled come from the base classes.</summary>
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text = string.Empty;
		public float fontSize = 36;
		public int maxVisibleCharacters = 99999;
	}
}
