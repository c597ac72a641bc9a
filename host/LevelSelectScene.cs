/*
 * Builds the level-select scene out of plain objects and then wires their references together.
 * GlobeVert holds GlobeHoriz, which holds Globe, and the ship root and level marker hang under
 * Globe. GlobeManager receives all of these transforms and texts, plus one island prefab per
 * world. A camera's GlobeCamAnim moves between two fixed points. The canvas has two tabs: the
 * launch panel leads to the confirm panel, whose cancel returns to it.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene "level_select": the globe of levels (GlobeManager), its camera zoom, the level marker
		/// texts and the launch panel with its confirmation. Escape on the globe goes back to the title.
		/// </summary>
		static void LevelSelect()
		{
			Make("InputControl").AddComponent<InputControl>();
			ArgonSelectionManager selection = Make("SelectionManager").AddComponent<ArgonSelectionManager>();
			GlobeManager globe = Make("GlobeManager").AddComponent<GlobeManager>();

			// The second argument of Make is used as the parent, so GlobeHoriz sits inside
			// GlobeVert. Globe and its children therefore follow both of their rotations.
			Transform vert = Make("GlobeVert").transform;
			Transform horiz = Make("GlobeHoriz", vert).transform;
			globe.globeVert = vert.gameObject;
			globe.globeHoriz = horiz.gameObject;
			globe.globe = Make("Globe", horiz);
			globe.shipRoot = Make("ShipRoot", globe.globe.transform).transform;
			globe.shipRadiusOffset = Make("Ship", globe.shipRoot).transform;
			globe.levelMarker = Make("LevelMarker", globe.globe.transform).transform;
			globe.levelMarkerOffset = Make("LevelMarkerOffset", globe.levelMarker).transform;
			Transform marker = UI("Marker", globe.levelMarkerOffset).transform;
			globe.levelMarkerTitle = Text("Title", marker);
			globe.levelMarkerSubTitle = Text("SubTitle", marker);
			globe.levelMarkerInstructions = Text("Instructions", marker);
			globe.greenLinesMat = new Material();
			globe.redLinesMat = new Material();
			globe.greyLinesMat = new Material();
			globe.selectedClip = new AudioClip();
			globe.launchLevelClip = new AudioClip();
			// Builds one island object per world, so the array length comes from
			// GlobeManager.NUM_WORLDS. Each island is handed to Engine.MakePrefab before the scene
			// is finished.
			globe.levelPrefabs = new GameObject[GlobeManager.NUM_WORLDS];
			for (int i = 0; i < globe.levelPrefabs.Length; i++)
			{
				globe.levelPrefabs[i] = Make("World" + i + "Island");
				Engine.MakePrefab(globe.levelPrefabs[i]);
			}

			GameObject cam = Make("Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			GlobeCamAnim zoom = cam.AddComponent<GlobeCamAnim>();
			zoom.startLocation = Make("CamStart").transform;
			zoom.startLocation.position = new Vector3(0, 0, 30);
			zoom.endLocation = Make("CamEnd").transform;
			zoom.endLocation.position = new Vector3(0, 2, 12);
			// Both ends share yaw 180, so the camera faces -Z toward the origin. The zoom moves it
			// from z 30 to z 12 and raises it by 2.
			zoom.startLocation.rotation = zoom.endLocation.rotation = Quaternion.Euler(0, 180, 0);

			Transform canvas = UI("Canvas", null).transform;
			ArgonTabbedPanels tabs = canvas.gameObject.AddComponent<ArgonTabbedPanels>();
			globe.tabbedPanels = tabs;
			globe.launchPanel = UI("GlobePanel", canvas);
			ArgonSelectable launch = Button("LaunchButton", globe.launchPanel.transform, globe.AskToLaunchLevel);
			launch.gameObject.AddComponent<TextMeshProUGUI>();
			// Cancelling while the launch button is selected leaves the globe for the main menu
			// instead of going back a tab.
			launch.onCancel.AddListener(globe.BackToMainMenu);
			globe.launchButton = launch.gameObject;
			globe.confirmLaunchPanel = UI("ConfirmLaunchPanel", canvas);
			ArgonSelectable confirm = Button("ConfirmButton", globe.confirmLaunchPanel.transform, globe.TryLaunchLevel);
			ArgonSelectable cancel = Button("CancelButton", globe.confirmLaunchPanel.transform, tabs.GoBack);
			// Cancel first steps the tabs back to the launch panel, then lets the globe take input
			// again.
			cancel.onClick.AddListener(globe.UnPauseInput);
			// Both buttons take cancel.onClick itself as their cancel event, not a copy.
			// Cancelling on either button therefore runs GoBack and UnPauseInput, and a listener
			// added to one reaches all three uses.
			confirm.onCancel = cancel.onClick;
			cancel.onCancel = cancel.onClick;
			confirm.right = cancel;
			cancel.left = confirm;
			globe.loadingPanel = UI("LoadingPanel", canvas);
			globe.loadingPanel.SetActive(false);
			globe.black = UI("Black", canvas).AddComponent<CanvasGroup>();

			tabs.selectionManager = selection;
			// Read by index together with defaultSelectables. Panel 0 (launch) opens on the launch
			// button and panel 1 (confirm) opens on the confirm button.
			tabs.panels = new[] { globe.launchPanel, globe.confirmLaunchPanel };
			tabs.defaultSelectables = new[] { launch, confirm };
			selection.firstSelected = launch;

			// A selectable under parent that calls click when chosen.
			ArgonSelectable Button(string name, Transform parent, UnityAction click)
			{
				ArgonSelectable button = UI(name, parent).AddComponent<ArgonSelectable>();
				button.onClick.AddListener(click);
				return button;
			}
		}
	}
}
