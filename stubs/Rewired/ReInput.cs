// Stand-in for Rewired's ReInput and Player: the input setup (actions, categories, default keyboard and
// mouse maps) is read from Resources/input/rewired_setup.txt on first use; a player's buttons and axes are
// worked out when asked, from its enabled maps and UnityEngine.Input's key states, so no frame hook is needed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	/// <summary>Entry point: the players and the action setup.</summary>
	public static class ReInput
	{
		private class Category { public int id; public string name; public bool userAssignable; }
		private class Binding { public ControllerType type; public int actionId; public Pole pole; public string element; }

		private static List<Category> categories;
		private static List<InputAction> actions;
		private static List<Binding> defaults;
		private static PlayerHelper playerHelper;
		private static MappingHelper mappingHelper;

		public static PlayerHelper players { get { Init(); return playerHelper; } }
		public static MappingHelper mapping { get { Init(); return mappingHelper; } }

		/// <summary>Lines: category|id|name|userAssignable, action|id|name|Axis or Button|userAssignable|descriptive|positive|negative
		/// (in the last category), keyboard or mouse|action name|Positive or Negative|key name or mouse element name.</summary>
		private static void Init()
		{
			if (actions != null) return;
			categories = new List<Category>();
			actions = new List<InputAction>();
			defaults = new List<Binding>();
			TextAsset setup = Resources.Load<TextAsset>("input/rewired_setup");
			foreach (string raw in setup.text.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] f = line.Split('|');
				if (f[0] == "category")
					categories.Add(new Category { id = int.Parse(f[1]), name = f[2], userAssignable = bool.Parse(f[3]) });
				else if (f[0] == "action")
					actions.Add(new InputAction { id = int.Parse(f[1]), name = f[2], type = Enum.Parse<InputActionType>(f[3]),
						userAssignable = bool.Parse(f[4]), descriptiveName = f[5], positiveDescriptiveName = f[6],
						negativeDescriptiveName = f[7], categoryId = categories[categories.Count - 1].id });
				else
					defaults.Add(new Binding { type = f[0] == "mouse" ? ControllerType.Mouse : ControllerType.Keyboard,
						actionId = actions.First(a => a.name == f[1]).id, pole = Enum.Parse<Pole>(f[2]), element = f[3] });
			}
			mappingHelper = new MappingHelper();
			playerHelper = new PlayerHelper();
			playerHelper.list.Add(new Player(0, "Player0"));
		}

		/// <summary>The shipped map of a controller type (category 0, layout 0); the joystick's is empty.</summary>
		internal static ControllerMap DefaultMap(ControllerType type, int controllerId)
		{
			ControllerMap map = ControllerMap.Create(type, controllerId, categories[0].id, 0);
			foreach (Binding b in defaults)
			{
				if (b.type != type) continue;
				AxisRange range = b.pole == Pole.Positive ? AxisRange.Positive : AxisRange.Negative;
				if (type == ControllerType.Keyboard)
				{
					map.Add(b.actionId, ControllerElementType.Button, -1, Enum.Parse<KeyCode>(b.element), b.pole, range, false);
				}
				else
				{
					int element = Array.IndexOf(ControllerMap.mouseElements, b.element);
					if (element < ControllerMap.FIRST_MOUSE_BUTTON) range = AxisRange.Full;
					map.Add(b.actionId, ControllerElementType.Button, element, KeyCode.None, b.pole, range, false);
				}
			}
			return map;
		}

		internal static bool IsUserAssignable(int categoryId)
		{
			return categories.Exists(c => c.id == categoryId && c.userAssignable);
		}

		internal static string CategoryName(int categoryId)
		{
			Category c = categories.Find(x => x.id == categoryId);
			return c != null ? c.name : null;
		}

		public class PlayerHelper
		{
			internal List<Player> list = new List<Player>();

			public Player GetPlayer(int playerId)
			{
				return list.Find(p => p.id == playerId);
			}
		}

		public class MappingHelper
		{
			public IEnumerable<InputAction> ActionsInCategory(int categoryId)
			{
				return actions.Where(a => a.categoryId == categoryId);
			}

			public InputAction GetAction(int actionId)
			{
				return actions.Find(a => a.id == actionId);
			}

			public InputAction GetAction(string actionName)
			{
				return actions.Find(a => a.name == actionName);
			}
		}
	}

	/// <summary>A player: its controller maps and the action values they give this frame.</summary>
	public class Player
	{
		public int id { get; private set; }
		public string name { get; private set; }
		public ControllerHelper controllers { get; private set; }

		internal List<ControllerMap> maps = new List<ControllerMap>();

		internal Player(int id, string name)
		{
			this.id = id;
			this.name = name;
			controllers = new ControllerHelper(this);
			foreach (ControllerType type in Enum.GetValues<ControllerType>())
				maps.Add(ReInput.DefaultMap(type, 0));
		}

		public bool GetButton(int actionId) { return Value(actionId, false) != 0; }
		public bool GetButtonDown(int actionId) { return Value(actionId, false) != 0 && Value(actionId, true) == 0; }
		public bool GetButtonUp(int actionId) { return Value(actionId, true) != 0 && Value(actionId, false) == 0; }
		public float GetAxis(int actionId) { return Value(actionId, false); }
		public float GetAxisRaw(int actionId) { return Value(actionId, false); }

		/// <summary>Sum of the bound keys and buttons held (+1 or -1 by pole), clamped to -1..1; with
		/// previous, as it stood last frame (a held key unless pressed this frame, a free key if released this frame).</summary>
		private float Value(int actionId, bool previous)
		{
			float v = 0;
			foreach (ControllerMap map in maps)
			{
				if (!map.enabled) continue;
				foreach (ActionElementMap m in map.elementMaps)
				{
					if (m.actionId != actionId || m.keyCode == KeyCode.None) continue;
					KeyCode k = m.keyCode;
					bool held = Input.GetKey(k);
					if (previous) held = held ? !Input.GetKeyDown(k) : Input.GetKeyUp(k);
					if (held) v += m.axisContribution == Pole.Positive ? 1 : -1;
				}
			}
			return Math.Clamp(v, -1f, 1f);
		}

		/// <summary>Every map of the player (user-assignable categories only if asked).</summary>
		public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
		{
			PlayerSaveData data = new PlayerSaveData();
			foreach (ControllerMap map in maps)
			{
				if (userAssignableMapsOnly && !ReInput.IsUserAssignable(map.categoryId)) continue;
				data.maps.Add(map is JoystickMap ? new JoystickMapSaveData { map = map } : new ControllerMapSaveData { map = map });
			}
			return data;
		}

		public class ControllerHelper
		{
			public MapHelper maps { get; private set; }
			public PollingHelper polling { get; private set; }

			internal ControllerHelper(Player player)
			{
				maps = new MapHelper(player);
				polling = new PollingHelper();
			}

			public class MapHelper
			{
				private Player player;

				internal MapHelper(Player player) { this.player = player; }

				public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId)
				{
					return player.maps.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId);
				}

				public IEnumerable<ControllerMap> GetAllMapsInCategory(string categoryName)
				{
					return player.maps.Where(m => ReInput.CategoryName(m.categoryId) == categoryName).ToList();
				}

				/// <summary>Puts the shipped map back in place of the player's map(s) of that controller type.</summary>
				public void LoadDefaultMaps(ControllerType controllerType)
				{
					player.maps.RemoveAll(m => m.controllerType == controllerType);
					player.maps.Add(ReInput.DefaultMap(controllerType, 0));
				}

				/// <summary>Replaces the map of the same category and layout with the one ControllerMap.ToXmlString wrote.</summary>
				public bool AddMapFromXml(ControllerType controllerType, int controllerId, string xmlString)
				{
					ControllerMap map = ControllerMap.FromXml(controllerType, controllerId, xmlString);
					if (map == null) return false;
					player.maps.RemoveAll(m => m.controllerType == controllerType && m.controllerId == controllerId
						&& m.categoryId == map.categoryId && m.layoutId == map.layoutId);
					player.maps.Add(map);
					return true;
				}
			}

			public class PollingHelper
			{
				/// <summary>Keyboard keys: every KeyCode but None and the mouse and joystick buttons.</summary>
				private static readonly KeyCode[] keys = Enum.GetValues<KeyCode>()
					.Where(k => k != KeyCode.None && !k.ToString().StartsWith("Mouse") && !k.ToString().StartsWith("Joystick")).ToArray();

				/// <summary>The first key (Keyboard) or mouse button (Mouse) pressed this frame; no joystick is attached.</summary>
				public ControllerPollingInfo PollControllerForFirstButtonDown(ControllerType controllerType, int controllerId)
				{
					if (controllerType == ControllerType.Keyboard)
					{
						foreach (KeyCode k in keys)
						{
							if (Input.GetKeyDown(k))
								return new ControllerPollingInfo { success = true, controllerType = controllerType, controllerId = controllerId,
									elementType = ControllerElementType.Button, elementIdentifierId = (int)k, elementIdentifierName = k.ToString(), keyboardKey = k };
						}
					}
					else if (controllerType == ControllerType.Mouse)
					{
						for (int i = ControllerMap.FIRST_MOUSE_BUTTON; i < ControllerMap.mouseElements.Length; i++)
						{
							if (Input.GetKeyDown(Enum.Parse<KeyCode>("Mouse" + (i - ControllerMap.FIRST_MOUSE_BUTTON))))
								return new ControllerPollingInfo { success = true, controllerType = controllerType, controllerId = controllerId,
									elementType = ControllerElementType.Button, elementIdentifierId = i, elementIdentifierName = ControllerMap.mouseElements[i] };
						}
					}
					return new ControllerPollingInfo { controllerType = controllerType, controllerId = controllerId };
				}

				/// <summary>Only buttons go down here (the mouse axes never move), so this is the button poll.</summary>
				public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType controllerType, int controllerId)
				{
					return PollControllerForFirstButtonDown(controllerType, controllerId);
				}
			}
		}
	}
}
