using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Error lines on the crafting screen, newest first. Each line shows for displayTime seconds of
/// real time, since crafting slows the game clock.
/// </summary>
public class CraftingErrors : MonoBehaviour
{
	public static CraftingErrors instance;

	public TextMeshProUGUI text;
	public float displayTime = 3f;
	public int maxLines = 3;

	List<string> lines = new List<string>();
	List<float> shownAt = new List<float>();

	void Awake()
	{
		instance = this;
		text.text = "";
	}

	public void AddError(string error)
	{
		lines.Insert(0, error);
		shownAt.Insert(0, Time.unscaledTime);
		if (lines.Count > maxLines)
		{
			lines.RemoveAt(maxLines);
			shownAt.RemoveAt(maxLines);
		}
		text.text = string.Join("\n", lines);
	}

	void Update()
	{
		int last = lines.Count - 1;
		if (last < 0 || Time.unscaledTime - shownAt[last] < displayTime) return;
		lines.RemoveAt(last);
		shownAt.RemoveAt(last);
		text.text = string.Join("\n", lines);
	}
}
