using System.IO;
using System.Text;
using UnityEngine;
using TMPro;

namespace Host
{
	/// <summary>
	/// The screen stand-in: prints the scene and every active UI element by name with the text the
	/// game gave it; the current menu selection is marked with '>', the chosen row of a list with
	/// '*', and a toggle shows [on] or [off].
	/// </summary>
	public static class Look
	{
		public static void Print(TextWriter output)
		{
			output.WriteLine("== scene " + Engine.sceneName + " ==");
			foreach (GameObject go in Engine.Objects())
			{
				if (go.transform.parent == null && go.activeInHierarchy)
				{
					Print(go.transform, 0, output);
				}
			}
		}

		static void Print(Transform t, int depth, TextWriter output)
		{
			if (!t.gameObject.activeInHierarchy || t.GetComponent<RectTransform>() == null && t.GetComponentInChildren<RectTransform>() == null)
			{
				return;
			}
			StringBuilder line = new StringBuilder(new string(' ', depth * 2));
			ArgonSelectionManager manager = ArgonSelectionManager.instance;
			bool selected = manager != null && manager.current != null && manager.current.gameObject == t.gameObject;
			line.Append(selected ? "> " : "").Append(ChosenRow(t) ? "* " : "").Append(t.name);
			ArgonToggleSelectableImage toggle = t.GetComponent<ArgonToggleSelectableImage>();
			if (toggle != null)
			{
				line.Append(toggle.GetState() ? " [on]" : " [off]");
			}
			TextMeshProUGUI text = t.GetComponent<TextMeshProUGUI>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			{
				line.Append(": \"").Append(text.text.Replace("\n", " / ")).Append('"');
			}
			output.WriteLine(line.ToString());
			for (int i = 0; i < t.childCount; i++)
			{
				Print(t.GetChild(i), depth + 1, output);
			}
		}

		static bool ChosenRow(Transform t)
		{
			ArgonScrollList list = t.parent != null ? t.parent.GetComponentInParent<ArgonScrollList>() : null;
			return list != null && list.GetItems() != null && list.GetItems().Count > 1 && list.GetSelectedItem().gameObject == t.gameObject;
		}
	}
}
