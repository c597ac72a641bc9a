using UnityEngine;
using UnityEngine.UI;
using TMPro;

/**
 *	Attach to each option in the gem crafting UI to turn a click
 *	into an action (crush, merge, imbue, apply).
 */
public class GemOptionButton : MonoBehaviour 
{
	[Header("Set from script...")]
	public Collectables gemType;
	public string instructions;

	public GemOption option;

	/// <summary>
	/// Pops this option's selection and hides its parent menu.
	/// </summary>
	public void Cancel()
	{
		GetComponent<ArgonSelectable>().manager.PopSelectionStack();
		transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Refreshes the label on each enable, so values set from script after creation still show.
	/// </summary>
	void OnEnable()
	{
		GetComponent<TextMeshProUGUI>().text = instructions;
	}

	public void OnClick()
	{
		if (option == GemOption.CRUSH)
		{
			GemCrafting.instance.Crush(gemType);
		}
		else if (option == GemOption.MERGE)
		{
			GemCrafting.instance.MergeShards(gemType);
		}
		else if (option == GemOption.IMBUE)
		{
			GemCrafting.instance.ImbueGem(gemType);
		}
		else if (option == GemOption.APPLY)
		{
			GemCrafting.instance.ShowGemAssignment();
		}
	}
}
