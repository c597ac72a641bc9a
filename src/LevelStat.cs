/*
 * One row of the end-of-level stats. UpdateStats reads the level amount from the inventory, adds
 * it to a running total resource, formats both as strings, then empties the level amount. Start
 * writes those strings to the labels, so UpdateStats must run before the object is first
 * activated, as both end screens do.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LevelStat : MonoBehaviour {

	public Collectables statistic;
	public Collectables totalStatistic;

	public TextMeshProUGUI label;
	public TextMeshProUGUI amount;

	string levelAmount;
	string totalAmount;
	string labelText;

	// Use this for initialization
	void Start () 
	{
		amount.text = levelAmount + " / " + totalAmount;
		label.text = labelText + " :";
	}

	public void UpdateStats()
	{
		PlayerInventory inv = LocalPlayerRegistry.instance.inventory;	
		labelText = inv.GetResource (statistic).label;
		// Time and kills are read from ArgonMain and written into the inventory before the amount
		// is read.
		if (statistic == Collectables.SECONDS_IN_LEVEL)
		{
			inv.SetResourceAmount (Collectables.SECONDS_IN_LEVEL, (int)ArgonMain.instance.timeInLevel);
		}
		if (statistic == Collectables.ENEMY_COLLECTED)
		{
			inv.SetResourceAmount (Collectables.ENEMY_COLLECTED, ArgonMain.instance.enemiesKilled);
		}
		int amt = inv.GetResourceAmount (statistic);		
		levelAmount = amt.ToString ();
		// For most stats a second call adds nothing, because the consume step below empties the
		// level amount; time and kills are read again from ArgonMain on every call.
		inv.GainResource (totalStatistic, amt);
		totalAmount = inv.GetResourceAmount (totalStatistic).ToString ();

		if (statistic == Collectables.SECONDS_IN_LEVEL)
		{
			float t = inv.GetResourceAmount (statistic);
			System.TimeSpan ts = System.TimeSpan.FromSeconds(t);
			// Example: 3725 s gives 01h:02m:05s. TimeSpan.Hours is only the hours component, so a
			// total past one day drops the days.
			levelAmount = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", ts.Hours, ts.Minutes, ts.Seconds);
			float t2 = inv.GetResourceAmount (totalStatistic);
			System.TimeSpan ts2 = System.TimeSpan.FromSeconds(t2);
			totalAmount = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", ts2.Hours, ts2.Minutes, ts2.Seconds);
		}

		inv.ConsumeAllResource (statistic);
	}
}
