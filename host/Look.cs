using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using TMPro;

namespace Host
{
	/// <summary>
	/// The screen stand-in: prints the scene and every active UI element by name with the text the
	/// game gave it; the current menu selection is marked with '>', the chosen row of a list with
	/// '*', a toggle shows [on] or [off], and a bar its width (100 when full). In a level the view
	/// follows: the player's place, facing and pitch, the ground's height ahead, the ore blocks
	/// near, what the crosshair is on, and the nearest enemies (hit points, AI state), items,
	/// chests and other things to use within sight, with distance and bearing.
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
			if (LocalPlayerRegistry.instance != null && LocalPlayerRegistry.instance.player != null)
			{
				View(LocalPlayerRegistry.instance.player.transform, output);
			}
		}

		const float sight = 200f;

		static void View(Transform player, TextWriter output)
		{
			Vector3 at = player.position;
			float facing = player.eulerAngles.y;
			Transform eye = Camera.main.transform;
			float pitch = Mathf.Asin(eye.forward.y) * Mathf.Rad2Deg;
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "-- view: player at ({0:0}, {1:0}, {2:0}) facing {3:0} deg, looking {4:0} deg {5} --", at.x, at.y, at.z, facing, Mathf.Abs(pitch), pitch < 0f ? "down" : "up"));
			TerrainManager terrain = TerrainManager.instance;
			if (terrain != null)
			{
				StringBuilder ground = new StringBuilder("  ground ahead, every 5 m:");
				for (int step = 1; step <= 6; step++)
				{
					Vector3 point = at + Quaternion.Euler(0f, facing, 0f) * Vector3.forward * (5f * step);
					bool inside = point.x >= 0f && point.z >= 0f && point.x < terrain.wsWorldExtents.x && point.z < terrain.wsWorldExtents.z;
					float height = inside ? terrain.GetHighestPointAtPoint(terrain.ClampPointToWorld(point)).y : 0f;
					ground.Append(!inside || height < terrain.waterLevel ? " water" : string.Format(CultureInfo.InvariantCulture, " {0:+0;-0;0}", height - at.y));
				}
				output.WriteLine(ground.ToString());
				Ores(terrain, at, facing, output);
				TotalRayCastHit hit;
				if (terrain.TotalRayCast(eye.position, eye.forward, sight, out hit, 1 << LayerMask.NameToLayer("NPCs") | 1 << LayerMask.NameToLayer("NPCGhosts") | 1 << LayerMask.NameToLayer("Ship")))
				{
					string what = hit.useVoxelRay ? (Vox.mat)hit.voxelHit.material + " block" : hit.physxHit.collider.name;
					output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  crosshair on {0}, {1:0} m", what, Vector3.Distance(eye.position, hit.point)));
				}
			}
			var things = new List<KeyValuePair<float, string>>();
			foreach (GameObject go in Engine.Objects())
			{
				Damageable life = go.GetComponent<Damageable>();
				InteractableItem item = go.GetComponent<InteractableItem>();
				float distance = Vector3.Distance(go.transform.position, at);
				if (!go.activeInHierarchy || distance > sight || go.transform.root == player.root || life == null && item == null && OwnState(go) == null)
				{
					continue;
				}
				StringBuilder line = new StringBuilder("  ").Append(go.transform.root.name.Replace("(Clone)", ""));
				if (go.transform.root != go.transform)
				{
					line.Append('/').Append(go.name.Replace("(Clone)", ""));
				}
				if (item != null && go.GetComponent<CollectableItem>() == null)
				{
					line.Append(": \"").Append(item.popUpMessage).Append('"');
				}
				if (life != null)
				{
					line.Append(string.Format(CultureInfo.InvariantCulture, " [hp {0:0}/{1:0}]", Mathf.CeilToInt(Mathf.Max(0f, life.hitPoints)), life.maxHitPoints));
				}
				string state = State(go);
				if (state != null)
				{
					line.Append(" [").Append(state).Append(']');
				}
				line.Append(Where(go.transform.position - at, facing));
				things.Add(new KeyValuePair<float, string>(distance, line.ToString()));
			}
			foreach (var thing in things.OrderBy(t => t.Key).Take(25))
			{
				output.WriteLine(thing.Value);
			}
		}

		static readonly Vox.mat[] ores = { Vox.mat.BITUMEN, Vox.mat.ADAMANT, Vox.mat.FLAMESTONE, Vox.mat.MANA, Vox.mat.RUBY, Vox.mat.DIAMOND, Vox.mat.EMERALD };

		/// <summary>
		/// The blocks on the surface within 60 m that spells break into loot (bitumen, adamant,
		/// flamestone, mana and gems): how many of each kind show, and the nearest.
		/// </summary>
		static void Ores(TerrainManager terrain, Vector3 at, float facing, TextWriter output)
		{
			var nearest = new Dictionary<Vox.mat, KeyValuePair<Vector3, int>>();
			foreach (TerrainChunk chunk in terrain.chunks_active.Values.ToArray())
			{
				VoxelContainer voxels = chunk.voxels;
				if (voxels == null || Vector3.Distance(chunk.wsMin + terrain.data.chunkSize * 0.5f, new Vector3(at.x, chunk.wsMin.y + terrain.data.chunkSize.y * 0.5f, at.z)) > 80f)
				{
					continue;
				}
				for (int i = 0; i < voxels.numVoxels; i++)
				{
					Vox.mat block = (Vox.mat)voxels.rawVoxels[i];
					if (System.Array.IndexOf(ores, block) < 0 || !voxels.onSurface[i])
					{
						continue;
					}
					Vector3 place = chunk.VoxelToWorldSpace(voxels.IndexToPos(i));
					if ((place - at).magnitude > 60f)
					{
						continue;
					}
					KeyValuePair<Vector3, int> seen;
					bool known = nearest.TryGetValue(block, out seen);
					nearest[block] = new KeyValuePair<Vector3, int>(known && (seen.Key - at).sqrMagnitude < (place - at).sqrMagnitude ? seen.Key : place, known ? seen.Value + 1 : 1);
				}
			}
			foreach (var ore in nearest)
			{
				Vector3 to = ore.Value.Key - at;
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} blocks ({1}), nearest", ore.Key, ore.Value.Value) + Where(to, facing));
			}
		}

		/// <summary>
		/// Distance, bearing from the facing and height of an offset from the player.
		/// </summary>
		static string Where(Vector3 to, float facing)
		{
			float bearing = Mathf.DeltaAngle(facing, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
			return string.Format(CultureInfo.InvariantCulture, " {0:0} m, {1:0} deg {2}, {3:0} m {4}", to.magnitude, Mathf.Abs(bearing), bearing < 0 ? "left" : "right", Mathf.Abs(to.y), to.y < 0 ? "down" : "up");
		}

		/// <summary>
		/// The state a state machine is in (none before its first state is added).
		/// </summary>
		public static State CurrentState(StateMachine machine)
		{
			return machine == null ? null : (State)typeof(StateMachine).GetField("currentState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(machine);
		}

		/// <summary>
		/// The state an enemy's state machine is in, as its animation would show it.
		/// </summary>
		static string State(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				string state = OwnState(t.gameObject);
				if (state != null)
				{
					return state;
				}
			}
			return null;
		}

		/// <summary>
		/// The state of a state machine that the object's own components run (an enemy without hit
		/// points, such as a ghast, shows by it).
		/// </summary>
		static string OwnState(GameObject go)
		{
			foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
			{
				foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					State current = field.FieldType == typeof(StateMachine) ? CurrentState((StateMachine)field.GetValue(behaviour)) : null;
					if (current != null)
					{
						return current.label.ToString();
					}
				}
			}
			return null;
		}

		static void Print(Transform t, int depth, TextWriter output)
		{
			if (!t.gameObject.activeInHierarchy || t.GetComponent<RectTransform>() == null && t.GetComponentInChildren<RectTransform>() == null)
			{
				return;
			}
			StringBuilder line = new StringBuilder(new string(' ', depth * 2));
			// the current selection of an active manager (the pause menu and the crafting screen each have one)
			ArgonSelectable selectable = t.GetComponent<ArgonSelectable>();
			ArgonSelectionManager manager = selectable != null ? selectable.manager : null;
			bool selected = manager != null && manager.enabled && manager.gameObject.activeInHierarchy && manager.current == selectable;
			line.Append(selected ? "> " : "").Append(ChosenRow(t) ? "* " : "").Append(t.name);
			ArgonToggleSelectableImage toggle = t.GetComponent<ArgonToggleSelectableImage>();
			if (toggle != null)
			{
				line.Append(toggle.GetState() ? " [on]" : " [off]");
			}
			if (t.name.EndsWith("Bar"))
			{
				line.Append(string.Format(CultureInfo.InvariantCulture, " [width {0:0}]", t.GetComponent<RectTransform>().sizeDelta.x));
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
