using UnityEngine;
using TMPro;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using Rewired;

/// <summary>
/// Remapping screen for the user category maps of player 0, saved to PlayerPrefs after each change.
/// </summary>
public class ControlsUI : MonoBehaviour
{
	[Header("Go Back")]
	public UnityEvent goBack;
	[Header("Action List View")]
	public GameObject actionListView;
	public ArgonScrollList actionList;
	public ArgonSelectable remapButton;
	[Header("Press Any Key View")]
	public GameObject pressAnyKeyPanel;
	public TextMeshProUGUI pressAnyKeyInstructions;
	public ArgonSelectable pressAnyKey;
	[Header("Confirm Reset")]
	public GameObject confirmResetPanel;
	public ArgonSelectable confirmResetButton;
	public ArgonSelectable cancelResetButton;
	
	private bool pollForInput;
	private float delayPolling;
	private Player player;
	
	/// <summary>
	/// Category id of the user-editable maps; every map lookup here depends on it.
	/// </summary>
	private int userMapId;
	
	private void Start()
	{
		player = ReInput.players.GetPlayer(0);
		userMapId = InputControl.USER_CATEGORY_ID;
		
		ReloadActionsList();
	}
	
	
	private void OnEnable()
	{
		actionListView.SetActive(true);
	}
	
	
	private void Update()
	{
		PollForInput();	
	}
	
	public void GoBack()
	{
		goBack.Invoke();
	}
	
	private void PollForInput()
	{
		if(!pollForInput)return;
		
		// Unscaled time keeps polling working while the game is paused with timeScale at 0.
		delayPolling += (Time.unscaledDeltaTime);
		// Waits 0.1 seconds so the press that opened this panel is not read as the new binding.
		if( delayPolling < 0.1f) return;
		
		
		
		// Get the UI of the selected Control Item and the action we're editing
		ArgonControlListItem listItem = actionList.GetSelectedItem().gameObject.GetComponent<ArgonControlListItem>();
		InputAction action = listItem.inputAction;
		
		// Poll for a button press
		ControllerPollingInfo info = player.controllers.polling.PollControllerForFirstButtonDown(ControllerType.Keyboard, 0);
		// The keyboard is polled first, so a key wins over a mouse or joystick press in the same
		// frame.
		if (info.success)
		{
			StopPollingForInput(info);
			return;
		}
		
		// Poll mouse and joystick only for non-axis actions
		if(action.type != InputActionType.Axis)
		{
			// Poll for any mouse button
			info = player.controllers.polling.PollControllerForFirstButtonDown(ControllerType.Mouse, 0);
			if (info.success){
				StopPollingForInput(info);
				return;
			}
			
			// Poll all joystick elements
			info = player.controllers.polling.PollControllerForFirstElementDown(ControllerType.Joystick, 0);
			if (info.success){
				StopPollingForInput(info);
				return;
			}
		}
		
	}
	public void StartPollingForInput()
	{
		// Delay polling due to UINavigation speed
		delayPolling = 0;
		pollForInput = true;
		pressAnyKeyPanel.SetActive(true);
		actionListView.SetActive(false);
		
		// Set the pressAnyKeyInstructions text to the name of the selected action
		ArgonControlListItem listItem = actionList.GetSelectedItem().gameObject.GetComponent<ArgonControlListItem>();
		pressAnyKeyInstructions.text = "Press Any Key For: " + listItem.actionText.text;
		
		ArgonSelectionManager.instance.SetCurrentSelection(pressAnyKey);
		
	}
	/// <summary>
	/// The list item is read again here, so the selection must not change between starting and
	/// stopping the poll.
	/// </summary>
	public void StopPollingForInput(ControllerPollingInfo pollingInfo)
	{
		// End the polling sessions
		pollForInput = false;
		pressAnyKeyPanel.SetActive(false);
		actionListView.SetActive(true);
		ArgonSelectionManager.instance.SetCurrentSelection(remapButton);

		// Get the UI of the selected Control Item and the action we're editing
		ArgonControlListItem listItem = actionList.GetSelectedItem().gameObject.GetComponent<ArgonControlListItem>();
		InputAction action = listItem.inputAction;
		
		// Detected a key press. Replace or add the selected key action map as a keyboard map
		if(pollingInfo.controllerType == ControllerType.Keyboard)
		{
			// Get the keyboard control map element of the action we're editting
			ControllerMap keyboardControllerMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, userMapId);
			
			// get all the button maps on the left and action item we're editting. Get the key button map the same as the axisRange we're editting
			ActionElementMap keyMap = null;
			ActionElementMap[] maps = keyboardControllerMap.GetButtonMapsWithAction(action.id);
			for(int i = 0; i < maps.Length; i++)
			{
				// Axis actions keep one key per pole, so only the map for the edited pole is
				// replaced.
				if(maps[i].axisContribution != listItem.pole)
					continue;
				
				keyMap = maps[i];
				break;
			}
			
			
			// If we dont have a key button map, create one
			if(keyMap == null)
			{
				// Create the ElementAssignment class with all remappable properties, then apply the modifier key flags
				ElementAssignment elementAssignment = new ElementAssignment(
					pollingInfo.controllerType,
					pollingInfo.elementType,
					-1,	// set this to -1
					listItem.axisRange,
					pollingInfo.keyboardKey,
					ModifierKeyFlags.None,
					listItem.inputAction.id,
					listItem.pole,
					false);
				
				// Replace or create the element map
				keyboardControllerMap.ReplaceOrCreateElementMap(elementAssignment);
			}
			// If we already have a key map, replace that instead
			else
			{
				// Replace the element map assignment based on the ID of the ElementAssignment we found in the map
				keyboardControllerMap.ReplaceElementMap(
					keyMap.id, // Replace this element map with the same ID
					action.id,	// Assign it to this action
					keyMap.axisContribution,	// Replace the axis contribution
					pollingInfo.keyboardKey,	// Pass in the keyboard key from the poll
					ModifierKeyFlags.None
				);
			}
			
		}
		// Detected a mouse press. Replace or add the selected action map as a mouse map
		// Keyboard maps dont automatically apply to the mouse
		else if(pollingInfo.controllerType == ControllerType.Mouse)
		{
			
			// Get the controller map of the mouse in the User category
			ControllerMap mouseControllerMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Mouse, 0, userMapId);
			
			// Delete mouse bindings if the user assignable property is set to true by the element you're polling is on
			ActionElementMap[] buttonMapsOnInput = mouseControllerMap.GetButtonMaps();
			// Clears any user-assignable action already on the pressed mouse button, so one button
			// never drives two of them; others stay.
			for(int i = 0; i < buttonMapsOnInput.Length; i++)
			{
				
				// Only polling the ID that was detected
				int id = buttonMapsOnInput[i].elementIdentifierId;
				if(id != pollingInfo.elementIdentifierId)continue;
				
				// If the action for this element is not in the current controller map category, skip
				bool continueOperation = false;
				// Actions not found in category 0 leave continueOperation false, and their
				// bindings are kept.
				foreach(InputAction a in ReInput.mapping.ActionsInCategory(0))
				{
					if(a.id != buttonMapsOnInput[i].actionId)continue;
					
					if(a.userAssignable)
						continueOperation = true;
					
					break;
					
				}
				
				if(!continueOperation)continue;
				
				// Even though we're polling an Input Action's ID,
				// the element map could have the same Element ID on more than 1 map
				
				// Delete the button on the mouse map;
				mouseControllerMap.DeleteElementMap(buttonMapsOnInput[i].id);
			}
			
			
			// get all the button maps on the left and action item we're editting. Get the key button map the same as the axisRange we're editting
			ActionElementMap buttonMap = null;
			// Binds only the positive pole; mouse polling runs only for non-axis actions.
			ActionElementMap[] maps = mouseControllerMap.GetButtonMapsWithAction(action.id);
			for(int i = 0; i < maps.Length; i++)
			{
				if(maps[i].axisContribution != listItem.pole)
					continue;
				
				buttonMap = maps[i];
				break;
			}
			
			
			// If we dont have a button map, create one
			if(buttonMap == null)
			{
				// Create the ElementAssignment class with all remappable properties, then apply the modifier key flags
				ElementAssignment elementAssignment = new ElementAssignment(
					pollingInfo.controllerType,
					pollingInfo.elementType,
					pollingInfo.elementIdentifierId,
					AxisRange.Positive,
					KeyCode.None,
					ModifierKeyFlags.None,
					action.id,
					Pole.Positive,
					false);
				
				// Replace or create the element map with a new one that has newElementID as the ID
				mouseControllerMap.ReplaceOrCreateElementMap(elementAssignment);
			}
			// If we already have a button map on the mouse
			else
			{
				// Replace the button map assignment with the same element map ID
				// Replace the button map id and element with the one polled
				mouseControllerMap.ReplaceElementMap(
					buttonMap.id,	// Replace this ID
					action.id,	// Apply to this action
					buttonMap.axisContribution,	// Replace the axis contribution
					pollingInfo.elementIdentifierId,	// Change to this element polled
					pollingInfo.elementType,	// Change to this type polled
					AxisRange.Positive,
					false // Doesn't allow inversion on button assignments
				);
			}
			
			
		}
		
		// Detected a joystick element. Replace or add the selected action map as a joystick map
		else if(pollingInfo.controllerType == ControllerType.Joystick)
		{
			ControllerMap joystickMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Joystick, 0, userMapId);
			ActionElementMap elementMap = joystickMap.GetFirstElementMapWithAction(action.id);
			AxisRange range = pollingInfo.axisPole == Pole.Negative ? AxisRange.Negative : AxisRange.Positive;
			if(elementMap == null)
				joystickMap.ReplaceOrCreateElementMap(new ElementAssignment(ControllerType.Joystick, pollingInfo.elementType, pollingInfo.elementIdentifierId, range, KeyCode.None, ModifierKeyFlags.None, action.id, Pole.Positive, false));
			else
				joystickMap.ReplaceElementMap(elementMap.id, action.id, Pole.Positive, pollingInfo.elementIdentifierId, pollingInfo.elementType, range, false);
		}
		
		// Saving before reloading keeps PlayerPrefs matching the list shown.
		SavePlayerControllerMaps();
		
		ReloadActionsList();
		
		
	}
	
	public void AskResetControlSettings()
	{
		actionListView.SetActive(false);
		confirmResetPanel.SetActive(true);
		ArgonSelectionManager.instance.SetCurrentSelection(cancelResetButton);
	}
	public void CancelResetControlSettings()
	{
		actionListView.SetActive(true);
		confirmResetPanel.SetActive(false);
		ArgonSelectionManager.instance.SetCurrentSelection(remapButton);
		
	}
	public void ConfirmResetControlSettings()
	{
		actionListView.SetActive(true);
		confirmResetPanel.SetActive(false);
		ArgonSelectionManager.instance.SetCurrentSelection(remapButton);
		
		ResetUserControlSettings();
	}
	/// <summary>
	/// Defaults may load with user maps disabled, so every map in "User" is turned on before
	/// saving.
	/// </summary>
	public void ResetUserControlSettings()
	{
		
		player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
		player.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
		player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
		
		// Turn on all controller maps in the user category
		foreach(ControllerMap c in player.controllers.maps.GetAllMapsInCategory("User"))
		{
			c.enabled = true;
		}
		
		
		SavePlayerControllerMaps();
		
		ReloadActionsList();
	}
	
	
	/// <summary>
	/// Reload button and axis controls from Rewired to the Panel
	/// </summary>
	public void ReloadActionsList()
	{
		// The selected index is kept so the cursor stays on the same row after rebuilding.
		int selectedIndex = actionList.GetSelectedIndex();
		actionList.ClearItems();
		
		ControllerMap keyboardControllerMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, userMapId);
		ControllerMap mouseControllerMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Mouse, 0, userMapId);
		ControllerMap joystickControllerMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Joystick, 0, userMapId);
		
		// Read from Rewired, get the axis actions
		foreach(InputAction action in ReInput.mapping.ActionsInCategory(0))
		{
			if(!action.userAssignable) continue; //dont change the properties of any action that isnt user assignable
			
			string actionName;
			string keyMapping;
			string mouseMapping;
			string joystickMapping;
			
			AxisRange currentRange = AxisRange.Positive;
			Pole currentPole = Pole.Positive;
			
			// Axis actions get one row per keyboard map, which is usually one for each pole; mouse
			// and joystick show N/A.
			if(action.type == InputActionType.Axis)
			{
				ActionElementMap[] maps = keyboardControllerMap.GetElementMapsWithAction(action.id);
				for(int i = 0; i < maps.Length; i++)
				{
					// Only proceed with function if this axis control is the same as this pole
					if(maps[i].axisContribution == Pole.Positive)
					{
						actionName = action.positiveDescriptiveName;
						currentRange = AxisRange.Positive;
						currentPole = Pole.Positive;
					}
					else
					{
						actionName = action.negativeDescriptiveName;
						currentRange = AxisRange.Negative;
						currentPole = Pole.Negative;
					}
					
					keyMapping = maps[i] != null ? maps[i].elementIdentifierName : string.Empty;
					mouseMapping = "N/A";
					joystickMapping = "N/A";
					
					AddActionToList(action, currentRange, currentPole, actionName, keyMapping, mouseMapping, joystickMapping);
				}
				
			}
			else if(action.type == InputActionType.Button)
			{
				// Falls back to the internal name when no descriptive name is set.
				actionName = action.descriptiveName != string.Empty ? action.descriptiveName : action.name;
				
				
				ActionElementMap m = keyboardControllerMap.GetFirstButtonMapWithAction(action.id);
				keyMapping = m != null ? m.elementIdentifierName : string.Empty;
				
				m = mouseControllerMap.GetFirstButtonMapWithAction(action.id);
				mouseMapping = m != null ? m.elementIdentifierName : string.Empty;
				
				m = joystickControllerMap.GetFirstElementMapWithAction(action.id);
				joystickMapping = m != null ? m.elementIdentifierName : string.Empty;
				
				AddActionToList(action, currentRange, currentPole, actionName, keyMapping, mouseMapping, joystickMapping);
			}
			
			
		}
		
		actionList.SetSelection(selectedIndex, true);
	}
	
	public void AddActionToList(InputAction inputAction, AxisRange range, Pole pole, string name, string keyName, string mouseName, string joystickName)
	{
		GameObject go = actionList.AddItem().gameObject;
		
		ArgonControlListItem listItem = go.GetComponent<ArgonControlListItem>();
		listItem.inputAction = inputAction;
		listItem.axisRange = range;
		listItem.pole = pole;
		listItem.actionText.text = name;
		
		listItem.keyText.text = keyName;
		listItem.mouseText.text = mouseName;
		listItem.joystickText.text = joystickName;
		
		listItem.controlsUI = this;
		
		
	}
	
	private void SavePlayerControllerMaps()
	{
		// Save the player data of rewired (incl. controller maps)
		PlayerSaveData playerSaveData = player.GetSaveData(true); // get save data for user controller maps only
		
		// save each controller map in it's own player pref key based of
		// many variables that refine that set of controller maps from other sets of controller maps (for examples: keyboard, mouse, joystick)
		foreach(ControllerMapSaveData saveData in playerSaveData.AllControllerMapSaveData)
		{
			string key = GetControllerMapPlayerPrefsKey(player, saveData);
			PlayerPrefs.SetString(key, saveData.map.ToXmlString());
		}
		PlayerPrefs.Save();
	}
	
	
	/// <summary>
	/// Creates a string to use as the key for a PlayerPrefs entry that stores the specific keyboard, joystick, or mouse actions remaps
	/// </summary>
	private string GetControllerMapPlayerPrefsKey(Player player, ControllerMapSaveData saveData)
	{
		// The key holds category, layout and hardware, so each keyboard, mouse and joystick map
		// gets its own entry; changing it orphans saved remaps.
		string key = InputControl.instance.GetBasePlayerPrefsKey(player);
		key += "|dataType=ControllerMap";
		key += "|controllerMapType=" + saveData.mapTypeString;
		key += "|categoryId=" + saveData.map.categoryId.ToString() + "|layoutId=" + saveData.map.layoutId.ToString();
		key += "|hardwareIdentifier=" + saveData.controllerHardwareIdentifier;
		// Joysticks also add the hardware type guid so different pad models keep separate maps.
		if(saveData.mapType == typeof(JoystickMap))
		{
			key = key + "|hardwareGuid=" + ((JoystickMapSaveData)saveData).joystickHardwareTypeGuid.ToString();
		}
		return key;
	}
}
