/*
 * A row in the controls-remapping list. While it is marked selected, it asks its ControlsUI to
 * start polling for a new binding when the row is clicked, or when a use or confirm press arrives.
 * Selection is set from outside through SetSelected and SetUnSelected, and controlsUI must be
 * assigned before the row is selected.
 */
using UnityEngine;
using TMPro;
using Rewired;

public class ArgonControlListItem : MonoBehaviour
{
	public InputAction inputAction;
	public AxisRange axisRange;
	public Pole pole;
	public TextMeshProUGUI actionText;
	public TextMeshProUGUI keyText;
	public TextMeshProUGUI mouseText;
	public TextMeshProUGUI joystickText;

	[HideInInspector] public ControlsUI controlsUI;

	private bool selected;
	private float timeSelected;
	private RectTransform rectTransform;
	private InputControl input;

	void Awake()
	{
		input = InputControl.instance;
		rectTransform = GetComponent<RectTransform>();
	}

	void Update()
	{
		if(!selected) 
			return;

		// Unscaled time is used so the delay still runs while the game is paused with timeScale 0.
		timeSelected += Time.unscaledDeltaTime;

		// avoids ui input carry over from last screen
		if(timeSelected > 0.1f)
		{
			bool mouseIntersects = RectTransformUtility.RectangleContainsScreenPoint(rectTransform,input.mousePosition);
			
			if((mouseIntersects && input.mouseLeftButtonPress) || 
				input.usePress || 
				input.confirmPress)
			{
				controlsUI.StartPollingForInput();
			}
		}
	}

	public void SetSelected()
	{
		// Only a fresh selection restarts the timer, so calling SetSelected every frame does not
		// keep postponing the check.
		if(!selected)
		{
			timeSelected = 0;
		}

		selected = true;
	}

	public void SetUnSelected()
	{
		selected = false;
	}
}
