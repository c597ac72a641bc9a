/*
 * Shows one prompt panel for the nearest interactable the player can act on and routes the
 * matching press to it. InteractableItems add themselves through AddInteractable on each in-range
 * check. Each frame the list is pruned, sorted by the distSq each item last stored, and the first
 * entry sets which prompt icon and label show. A collect or use press then calls
 * TriggerInteraction or TriggerUse on that item. The panel is hidden while the list is empty or
 * the player is busy.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class InteractionManager : MonoBehaviour
{
	public static InteractionManager instance;

	public GameObject interactablePanel;
	public TextMeshProUGUI text;
	public GameObject collect;
	public GameObject collectOrUse;
	public GameObject use;

	private ArgonMain main;
    private InputControl input;
	private List<InteractableItem> activeInteractables;
	private InteractableItem currentInteractable;
	private bool on;

	void Awake()
	{
		instance = this;
		activeInteractables = new List<InteractableItem>();
		// Starts as on so the first empty frame runs the hide branch and turns the panel off.
		on = true;
	}

	void Start()
	{
        input = InputControl.instance;
		main = ArgonMain.instance;
	}

	void Update()
	{
		// remove discarded
		for (int i = activeInteractables.Count - 1; i >= 0; --i)
		{
			// An entry is dropped if it was destroyed, left range, was disabled, or is a one-shot
			// that already fired; walking backwards keeps RemoveAt from skipping the next element.
			if (activeInteractables[i]==null || 
			    !activeInteractables[i].isInRange || 
			    !activeInteractables[i].isActiveAndEnabled || 
			    (activeInteractables[i].triggered && activeInteractables[i].interactOnce))
			{
				activeInteractables.RemoveAt(i);
			}
		}

		// on/off logic
		if (activeInteractables.Count == 0 || main.playerBusy)
		{
			// switch off panel
			if (on)
			{
				// The on flag limits SetActive to actual state changes rather than calling it
				// every frame.
				on = false;
				interactablePanel.SetActive(false);
			}

			return;
		}

		// ensure on
		if (!on)
		{
			on = true;
			interactablePanel.SetActive(true);
		}

		// sort by dist
		activeInteractables.Sort((a,b) => a.distSq.CompareTo(b.distSq));

        // All three prompt icons are cleared first so only the one for the nearest item's type
        // stays visible.
        collect.SetActive(false);
        use.SetActive(false);
        collectOrUse.SetActive(false);

        switch (activeInteractables[0].interactionType)
        {
            case InteractionType.COLLECT_OR_USE:
                collectOrUse.SetActive(true);
                break;
            case InteractionType.USE:
                use.SetActive(true);
                break;
		    case InteractionType.COLLECT:
                collect.SetActive(true);
                break;
            default:
                Debug.LogError("Unknown interaction type.");
                break;
        }

		// match to a collectable in case we need it.
		CollectableItem colItem = activeInteractables[0].GetComponent<CollectableItem>();
		// Collectables take their label from the inventory by item type instead of from
		// popUpMessage.
		if (colItem)
		{
			text.text = LocalPlayerRegistry.instance.inventory.GetLabel(colItem.type);
		}
		else
		{
			text.text = activeInteractables[0].popUpMessage;
		}

		// act upon it
		switch(activeInteractables[0].interactionType)
        {
            case InteractionType.COLLECT_OR_USE:
                // If both presses land in the same frame, collect wins and use is ignored.
                if (input.collectPress)
                {
                    activeInteractables[0].TriggerInteraction();
                }
                else if (input.usePress)
                {
                    activeInteractables[0].TriggerUse();
                }
                break;

            case InteractionType.USE:
                
                if (input.usePress)
                {
                    activeInteractables[0].TriggerUse();
                }

                break;
            case InteractionType.COLLECT:
                
                if (input.collectPress)
                {
                    activeInteractables[0].TriggerInteraction();
                }
                break;
            default:
                Debug.LogError("Unknown interaction type.");
                break;
        }
	}

	public void AddInteractable(InteractableItem item)
	{
		// Items call this on every check while in range, so the Contains test keeps each one
		// listed once.
		if (activeInteractables.Contains(item))
		{
			return;
		}

		activeInteractables.Add(item);
	}
}
