// Stand-in for the Rewired input plug-in: its enums, the action type, the action-id attribute of the
// generated constants, polling results and save data. Own code, written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick }
	public enum ControllerElementType { Axis, Button }
	public enum AxisRange { Full, Positive, Negative }
	public enum Pole { Positive, Negative }
	public enum ModifierKeyFlags { None }
	public enum InputActionType { Axis, Button }

	/// <summary>An action of the input setup.</summary>
	public class InputAction
	{
		public int id { get; internal set; }
		public string name { get; internal set; }
		public InputActionType type { get; internal set; }
		public int categoryId { get; internal set; }
		public bool userAssignable { get; internal set; }
		public string descriptiveName { get; internal set; }
		public string positiveDescriptiveName { get; internal set; }
		public string negativeDescriptiveName { get; internal set; }
	}

	/// <summary>What a poll found: the first element pressed this frame, if any.</summary>
	public struct ControllerPollingInfo
	{
		public bool success;
		public ControllerType controllerType;
		public int controllerId;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public string elementIdentifierName;
		public KeyCode keyboardKey;
		public Pole axisPole;
	}

	/// <summary>A player's saved state: one entry per controller map.</summary>
	public class PlayerSaveData
	{
		internal List<ControllerMapSaveData> maps = new List<ControllerMapSaveData>();
		public IEnumerable<ControllerMapSaveData> AllControllerMapSaveData { get { return maps; } }
	}

	/// <summary>A controller map with the names that tell its controller apart.</summary>
	public class ControllerMapSaveData
	{
		public ControllerMap map { get; internal set; }
		public ControllerType controllerType { get { return map.controllerType; } }
		public int controllerId { get { return map.controllerId; } }
		public Type mapType { get { return map.GetType(); } }
		public string mapTypeString { get { return mapType.Name; } }
		public string controllerHardwareIdentifier { get { return map.controllerType.ToString(); } }
	}

	public class JoystickMapSaveData : ControllerMapSaveData
	{
		/// <summary>No pad model is attached, so this is the empty guid.</summary>
		public Guid joystickHardwareTypeGuid { get { return Guid.Empty; } }
	}
}

namespace Rewired.Dev
{
	/// <summary>Marks a generated action-id constant with its category and display name.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ActionIdFieldInfo : Attribute
	{
		public string categoryName;
		public string friendlyName;
	}
}
