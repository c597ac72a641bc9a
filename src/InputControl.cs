using UnityEngine;
using System.Collections.Generic;
using Rewired;

/// <summary>
/// The game's input layer: reads the Rewired player once per frame into presses (down this frame),
/// holds and axes, so every script polls the same values. On Awake it loads the control remaps that
/// ControlsUI saved to PlayerPrefs.
/// </summary>
public class InputControl : MonoBehaviour
{
	public static InputControl instance;

	/// <summary>
	/// Category of the user-assignable maps ("Default").
	/// </summary>
	public const int USER_CATEGORY_ID = 0;

	/// <summary>
	/// An axis within this of zero counts as centred.
	/// </summary>
	public float deadzone = 0.25f;

	[HideInInspector] public float moveX, moveY, lookX, lookY, rawLookX, rawLookY, flyUp, flyDown;
	/// <summary>
	/// Move axes plus the Up/Down/Left/Right buttons, clamped to -1..1.
	/// </summary>
	[HideInInspector] public float combinedHorizontalAxis, combinedVerticalAxis;
	/// <summary>
	/// True on the frame the combined axis leaves the deadzone.
	/// </summary>
	[HideInInspector] public bool horizontalAxisPress, verticalAxisPress;

	[HideInInspector] public bool confirmPress, cancelPress, usePress, pausePress, collectPress, openCraftingPress;
	[HideInInspector] public bool jumpPress, jumpHold, crouchPress, crouchHold, firePress, fireHold, zoomHold, chooseSpellHold;
	[HideInInspector] public bool leftButtonPress, rightButtonPress;
	[HideInInspector] public bool selectUpPress, selectDownPress, selectLeftPress, selectRightPress, selectLeftHold, selectRightHold;
	[HideInInspector] public bool mouseLeftButtonPress, mouseLeftButtonHold, mouseWheelUp, mouseWheelDown, mouseMoved;
	[HideInInspector] public Vector3 mousePosition;

	Player player;
	Vector2 digitalMove;

	void Awake()
	{
		instance = this;
		player = ReInput.players.GetPlayer(0);
		LoadPlayerControllerMaps();
	}

	void Update()
	{
		moveX = player.GetAxis(RewiredActions.Move_Horizontal);
		moveY = player.GetAxis(RewiredActions.Move_Vertical);
		lookX = player.GetAxis(RewiredActions.Look_Horizontal);
		lookY = player.GetAxis(RewiredActions.Look_Vertical);
		rawLookX = player.GetAxisRaw(RewiredActions.Look_Horizontal);
		rawLookY = player.GetAxisRaw(RewiredActions.Look_Vertical);
		flyUp = player.GetAxis(RewiredActions.Fly_Up);
		flyDown = player.GetAxis(RewiredActions.Fly_Down);

		confirmPress = player.GetButtonDown(RewiredActions.Confirm);
		cancelPress = player.GetButtonDown(RewiredActions.Cancel);
		usePress = player.GetButtonDown(RewiredActions.Use);
		pausePress = player.GetButtonDown(RewiredActions.Pause);
		collectPress = player.GetButtonDown(RewiredActions.Collect);
		openCraftingPress = player.GetButtonDown(RewiredActions.Open_Crafting);
		chooseSpellHold = player.GetButton(RewiredActions.Choose_Spell);
		jumpPress = player.GetButtonDown(RewiredActions.Jump);
		jumpHold = player.GetButton(RewiredActions.Jump);
		crouchPress = player.GetButtonDown(RewiredActions.Crouch);
		crouchHold = player.GetButton(RewiredActions.Crouch);
		firePress = player.GetButtonDown(RewiredActions.Fire);
		fireHold = player.GetButton(RewiredActions.Fire);
		zoomHold = player.GetButton(RewiredActions.Zoom);
		leftButtonPress = player.GetButtonDown(RewiredActions.Left_Shoulder_Button);
		rightButtonPress = player.GetButtonDown(RewiredActions.Right_Shoulder_Button);

		selectUpPress = player.GetButtonDown(RewiredActions.Up);
		selectDownPress = player.GetButtonDown(RewiredActions.Down);
		selectLeftPress = player.GetButtonDown(RewiredActions.Left);
		selectRightPress = player.GetButtonDown(RewiredActions.Right);
		selectLeftHold = player.GetButton(RewiredActions.Left);
		selectRightHold = player.GetButton(RewiredActions.Right);
		bool selectUpHold = player.GetButton(RewiredActions.Up);
		bool selectDownHold = player.GetButton(RewiredActions.Down);

		combinedHorizontalAxis = Mathf.Clamp(moveX + (selectRightHold ? 1f : 0f) - (selectLeftHold ? 1f : 0f), -1f, 1f);
		combinedVerticalAxis = Mathf.Clamp(moveY + (selectUpHold ? 1f : 0f) - (selectDownHold ? 1f : 0f), -1f, 1f);
		Vector2 lastMove = digitalMove;
		digitalMove = new Vector2(Digital(combinedHorizontalAxis), Digital(combinedVerticalAxis));
		horizontalAxisPress = digitalMove.x != 0f && lastMove.x == 0f;
		verticalAxisPress = digitalMove.y != 0f && lastMove.y == 0f;

		mouseLeftButtonPress = player.GetButtonDown(RewiredActions.Mouse_Left_Click);
		mouseLeftButtonHold = player.GetButton(RewiredActions.Mouse_Left_Click);
		float wheel = player.GetAxis(RewiredActions.MouseWheel);
		mouseWheelUp = wheel > 0f;
		mouseWheelDown = wheel < 0f;
		Vector3 lastMouse = mousePosition;
		mousePosition = Input.mousePosition;
		mouseMoved = mousePosition != lastMouse;
	}

	float Digital(float axis)
	{
		return Mathf.Abs(axis) > deadzone ? Mathf.Sign(axis) : 0f;
	}

	/// <summary>
	/// Menu direction with each component exactly -1, 0 or 1.
	/// </summary>
	public Vector2 GetDigitalMoveVector()
	{
		return digitalMove;
	}

	public Vector2 GetAnalogMoveVector()
	{
		return new Vector2(combinedHorizontalAxis, combinedVerticalAxis);
	}

	/// <summary>
	/// The first keyboard key bound to the action, else its mouse button, else "".
	/// </summary>
	public string GetKeyboardKeyNameForAction(string actionName)
	{
		ActionElementMap[] maps = GetElementMaps(ControllerType.Keyboard, actionName);
		if (maps.Length == 0)
		{
			maps = GetElementMaps(ControllerType.Mouse, actionName);
		}
		return maps.Length > 0 ? maps[0].elementIdentifierName : "";
	}

	/// <summary>
	/// The first joystick element bound to the action, or "".
	/// </summary>
	public string GetControllerKeyNameForAction(string actionName)
	{
		ActionElementMap[] maps = GetElementMaps(ControllerType.Joystick, actionName);
		return maps.Length > 0 ? maps[0].elementIdentifierName : "";
	}

	/// <summary>
	/// Every key, mouse button and joystick element bound to the action, e.g. "E / Mouse Right".
	/// </summary>
	public string GetKeyNamesSeparated(string actionName)
	{
		List<string> names = new List<string>();
		foreach (ControllerType type in new ControllerType[] { ControllerType.Keyboard, ControllerType.Mouse, ControllerType.Joystick })
		{
			foreach (ActionElementMap m in GetElementMaps(type, actionName))
			{
				names.Add(m.elementIdentifierName);
			}
		}
		return string.Join(" / ", names);
	}

	ActionElementMap[] GetElementMaps(ControllerType type, string actionName)
	{
		InputAction action = ReInput.mapping.GetAction(actionName);
		ControllerMap map = player.controllers.maps.GetFirstMapInCategory(type, 0, USER_CATEGORY_ID);
		if (action == null || map == null)
		{
			return new ActionElementMap[0];
		}
		return map.GetElementMapsWithAction(action.id);
	}

	/// <summary>
	/// Start of every PlayerPrefs key that holds this player's remapped controls.
	/// </summary>
	public string GetBasePlayerPrefsKey(Player player)
	{
		return "playerName=" + player.name;
	}

	/// <summary>
	/// Puts back each user map that ControlsUI saved, found under the key it wrote the map to.
	/// </summary>
	void LoadPlayerControllerMaps()
	{
		foreach (ControllerMapSaveData saveData in player.GetSaveData(true).AllControllerMapSaveData)
		{
			string key = GetBasePlayerPrefsKey(player);
			key += "|dataType=ControllerMap";
			key += "|controllerMapType=" + saveData.mapTypeString;
			key += "|categoryId=" + saveData.map.categoryId.ToString() + "|layoutId=" + saveData.map.layoutId.ToString();
			key += "|hardwareIdentifier=" + saveData.controllerHardwareIdentifier;
			if (saveData.mapType == typeof(JoystickMap))
			{
				key = key + "|hardwareGuid=" + ((JoystickMapSaveData)saveData).joystickHardwareTypeGuid.ToString();
			}
			if (PlayerPrefs.HasKey(key))
			{
				player.controllers.maps.AddMapFromXml(saveData.controllerType, saveData.controllerId, PlayerPrefs.GetString(key));
			}
		}
	}
}
