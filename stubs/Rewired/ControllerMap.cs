// Stand-in for Rewired's controller maps: a list of element maps binding keys, mouse buttons and mouse
// axes to actions, edited by the controls screen and written to/read from a small XML form of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	/// <summary>One binding: an element of a controller drives an action, on one pole.</summary>
	public class ActionElementMap
	{
		public int id { get; internal set; }
		public int actionId { get; internal set; }
		public ControllerElementType elementType { get; internal set; }
		public int elementIdentifierId { get; internal set; }
		public string elementIdentifierName { get; internal set; }
		public Pole axisContribution { get; internal set; }
		public AxisRange axisRange { get; internal set; }
		public bool invert { get; internal set; }
		public ModifierKeyFlags modifierKeyFlags { get; internal set; }
		/// <summary>The key or mouse button read for this binding; None for a mouse axis.</summary>
		public KeyCode keyCode { get; internal set; }
	}

	/// <summary>A binding request as the controls screen builds it.</summary>
	public class ElementAssignment
	{
		public ControllerType type;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public AxisRange axisRange;
		public KeyCode keyboardKey;
		public ModifierKeyFlags modifierKeyFlags;
		public int actionId;
		public Pole axisContribution;
		public bool invert;
		/// <summary>The element map to replace; -1 creates a new one.</summary>
		public int elementMapId = -1;

		public ElementAssignment(ControllerType type, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert)
		{
			this.type = type;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.axisRange = axisRange;
			this.keyboardKey = keyboardKey;
			this.modifierKeyFlags = modifierKeyFlags;
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			this.invert = invert;
		}
	}

	/// <summary>The bindings of one controller in one category and layout.</summary>
	public class ControllerMap
	{
		/// <summary>Mouse elements by identifier id: three axes, then the buttons read as Mouse0..Mouse6.</summary>
		internal static readonly string[] mouseElements = { "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel",
			"Left Mouse Button", "Right Mouse Button", "Mouse Button 3", "Mouse Button 4", "Mouse Button 5",
			"Mouse Button 6", "Mouse Button 7" };
		internal const int FIRST_MOUSE_BUTTON = 3;

		public bool enabled { get; set; } = true;
		public int categoryId { get; internal set; }
		public int layoutId { get; internal set; }
		public ControllerType controllerType { get; internal set; }
		public int controllerId { get; internal set; }

		internal List<ActionElementMap> elementMaps = new List<ActionElementMap>();
		private int nextId;

		internal static ControllerMap Create(ControllerType type, int controllerId, int categoryId, int layoutId)
		{
			ControllerMap map = type == ControllerType.Keyboard ? new KeyboardMap() : type == ControllerType.Mouse ? (ControllerMap)new MouseMap() : new JoystickMap();
			map.controllerType = type;
			map.controllerId = controllerId;
			map.categoryId = categoryId;
			map.layoutId = layoutId;
			return map;
		}

		/// <summary>Adds a binding; a keyboard element is named by its key, identifier -1 meaning "take the key".</summary>
		internal ActionElementMap Add(int actionId, ControllerElementType elementType, int elementIdentifierId, KeyCode key, Pole pole, AxisRange range, bool invert)
		{
			ActionElementMap m = new ActionElementMap { id = nextId++ };
			Set(m, actionId, elementType, elementIdentifierId, key, pole, range, invert);
			elementMaps.Add(m);
			return m;
		}

		private void Set(ActionElementMap m, int actionId, ControllerElementType elementType, int elementIdentifierId, KeyCode key, Pole pole, AxisRange range, bool invert)
		{
			m.actionId = actionId;
			m.axisContribution = pole;
			m.axisRange = range;
			m.invert = invert;
			m.modifierKeyFlags = ModifierKeyFlags.None;
			if (controllerType == ControllerType.Keyboard)
			{
				if (key == KeyCode.None) key = (KeyCode)elementIdentifierId;
				m.elementType = ControllerElementType.Button;
				m.elementIdentifierId = (int)key;
				m.elementIdentifierName = key.ToString();
				m.keyCode = key;
			}
			else if (controllerType == ControllerType.Mouse)
			{
				bool button = elementIdentifierId >= FIRST_MOUSE_BUTTON;
				m.elementType = button ? ControllerElementType.Button : ControllerElementType.Axis;
				m.elementIdentifierId = elementIdentifierId;
				m.elementIdentifierName = mouseElements[elementIdentifierId];
				m.keyCode = button ? Enum.Parse<KeyCode>("Mouse" + (elementIdentifierId - FIRST_MOUSE_BUTTON)) : KeyCode.None;
			}
			else
			{
				m.elementType = elementType;
				m.elementIdentifierId = elementIdentifierId;
				m.elementIdentifierName = "Element " + elementIdentifierId;
				m.keyCode = KeyCode.None;
			}
		}

		public ActionElementMap[] GetButtonMaps()
		{
			return elementMaps.Where(m => m.elementType == ControllerElementType.Button).ToArray();
		}

		public ActionElementMap[] GetButtonMapsWithAction(int actionId)
		{
			return elementMaps.Where(m => m.elementType == ControllerElementType.Button && m.actionId == actionId).ToArray();
		}

		public ActionElementMap[] GetElementMapsWithAction(int actionId)
		{
			return elementMaps.Where(m => m.actionId == actionId).ToArray();
		}

		public ActionElementMap GetFirstButtonMapWithAction(int actionId)
		{
			return GetButtonMapsWithAction(actionId).FirstOrDefault();
		}

		public ActionElementMap GetFirstElementMapWithAction(int actionId)
		{
			return GetElementMapsWithAction(actionId).FirstOrDefault();
		}

		public bool ReplaceOrCreateElementMap(ElementAssignment a)
		{
			ActionElementMap m = elementMaps.Find(e => e.id == a.elementMapId);
			if (m == null)
				Add(a.actionId, a.elementType, a.elementIdentifierId, a.keyboardKey, a.axisContribution, a.axisRange, a.invert);
			else
				Set(m, a.actionId, a.elementType, a.elementIdentifierId, a.keyboardKey, a.axisContribution, a.axisRange, a.invert);
			return true;
		}

		/// <summary>Rebinds a keyboard element map to another key.</summary>
		public bool ReplaceElementMap(int elementMapId, int actionId, Pole axisContribution, KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags)
		{
			ActionElementMap m = elementMaps.Find(e => e.id == elementMapId);
			if (m == null) return false;
			// This overload ignores its modifierKeyFlags argument, because Set gives every binding
			// ModifierKeyFlags.None. A key combination is never stored, unlike Rewired, which
			// keeps the modifier keys of a keyboard element map.
			Set(m, actionId, ControllerElementType.Button, -1, keyboardKey, axisContribution, m.axisRange, false);
			return true;
		}

		/// <summary>Rebinds a mouse or joystick element map to another element.</summary>
		public bool ReplaceElementMap(int elementMapId, int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert)
		{
			ActionElementMap m = elementMaps.Find(e => e.id == elementMapId);
			if (m == null) return false;
			Set(m, actionId, elementType, elementIdentifierId, KeyCode.None, axisContribution, axisRange, invert);
			return true;
		}

		public bool DeleteElementMap(int elementMapId)
		{
			return elementMaps.RemoveAll(e => e.id == elementMapId) > 0;
		}

		/// <summary>The map as XML: its category, layout, enabled state and every element map.</summary>
		public string ToXmlString()
		{
			XElement root = new XElement(GetType().Name,
				new XAttribute("categoryId", categoryId), new XAttribute("layoutId", layoutId), new XAttribute("enabled", enabled));
			foreach (ActionElementMap m in elementMaps)
			{
				root.Add(new XElement("ActionElementMap",
					new XAttribute("actionId", m.actionId), new XAttribute("elementType", m.elementType),
					new XAttribute("elementIdentifierId", m.elementIdentifierId), new XAttribute("keyCode", m.keyCode),
					new XAttribute("axisContribution", m.axisContribution), new XAttribute("axisRange", m.axisRange),
					new XAttribute("invert", m.invert)));
			}
			return root.ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>Reads a map that ToXmlString wrote; null if the XML holds another controller's map.</summary>
		internal static ControllerMap FromXml(ControllerType type, int controllerId, string xml)
		{
			XElement root = XElement.Parse(xml);
			ControllerMap map = Create(type, controllerId, (int)root.Attribute("categoryId"), (int)root.Attribute("layoutId"));
			if (root.Name != map.GetType().Name) return null;
			map.enabled = (bool)root.Attribute("enabled");
			foreach (XElement e in root.Elements("ActionElementMap"))
			{
				map.Add((int)e.Attribute("actionId"), Enum.Parse<ControllerElementType>((string)e.Attribute("elementType")),
					(int)e.Attribute("elementIdentifierId"), Enum.Parse<KeyCode>((string)e.Attribute("keyCode")),
					Enum.Parse<Pole>((string)e.Attribute("axisContribution")), Enum.Parse<AxisRange>((string)e.Attribute("axisRange")),
					(bool)e.Attribute("invert"));
			}
			return map;
		}
	}

	public class KeyboardMap : ControllerMap { }
	public class MouseMap : ControllerMap { }
	public class JoystickMap : ControllerMap { }
}
