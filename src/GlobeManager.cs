/*
 * Runs the level-select globe. Start reads the seed and progress from SaveLoad and builds a seeded
 * graph of LevelNodes. It then decides which nodes can launch or be seen, spawns their models and
 * linking lines, and turns the globe to the current level. Each frame, Update changes the
 * selection by axis or mouse click, eases the globe toward it, updates the launch prompt and spins
 * a launchable selection. Launching writes the chosen node to the save and loads the procedural
 * level scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class GlobeManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other objects can reach this manager.
    /// </summary>
    public static GlobeManager instance;
    public int seed;


    [Header("Visuals and UI")]
    public ArgonTabbedPanels tabbedPanels;
    public GameObject launchButton;
    public GameObject disabledButton;
    public GameObject globe;
    public Transform levelMarker;
    public Transform levelMarkerOffset;
    public TextMeshProUGUI levelMarkerTitle;
    public TextMeshProUGUI levelMarkerSubTitle;
    public TextMeshProUGUI levelMarkerInstructions;
    public Material greenLinesMat;
    public Material redLinesMat;
    public Material greyLinesMat;
    public Material levelPassedMat;
    public Material levelNotPassedMat;
    public GameObject confirmLaunchPanel;
    public GameObject loadingPanel;
    public GameObject launchPanel;

    [Header("Globe")]
    public GameObject globeHoriz;
    public GameObject globeVert;
    public GameObject[] levelPrefabs;
    /// <summary>
    /// Worlds built by GenerateIslandsForSeed range from 0 to NUM_WORLDS - 1 and index
    /// levelPrefabs, so the array needs at least that many entries.
    /// </summary>
    public static int NUM_WORLDS = 10;


    public InputControl input;
    public GlobeCamAnim cameraAnim;

    [Header("Ship Icon")]
    public Transform shipRoot;
    public Transform shipRadiusOffset;

    [Header("Fade to Black")]
    public CanvasGroup black;

    [Header("Audio")]
    public AudioClip selectedClip;
    public AudioClip launchLevelClip;
    private AudioSource source;

    //selection & switching
    [HideInInspector] public int currentLevel = 0;
    /// <summary>
    /// Each node's index equals its position in this list, because GenerateIslandsForSeed adds
    /// nodes and increments levelCount together.
    /// </summary>
    public List<LevelNode> nodes = new List<LevelNode>();
    private LevelNode selected;
    private LevelNode lastSelected;

  
    private float timeSinceSelected = 0;

    /// <summary>
    /// Progress from 0 to 1 of the globe's turn toward the selected node; it is reset to 0 whenever
    /// the selection changes.
    /// </summary>
    private float smoothSlerp = 0;
    private float slerpVel = 0;

    /// <summary>
    /// Rotations captured at the moment of selection; SpinGlobe slerps from these toward the new
    /// target.
    /// </summary>
    private Quaternion prevHoriz;
    private Quaternion prevVert;

    /// <summary>
    /// While true, canLaunch stays false, which blocks launching and hides the prompt.
    /// </summary>
    private bool launchingLevel = false;
    private bool canLaunch = false;
    /// <summary>
    /// Holds last frame's launch state so PromptToLaunchLevel only acts when that state changes.
    /// </summary>
    private bool couldLaunch = false;

    public List<GlobeLine> allLines = new List<GlobeLine>();

    /// <summary>
    /// Longitudes are spread over 260 degrees, not a full turn.
    /// </summary>
    private static float WRAP_DEGREES = 260f;

    private bool inputPaused = false;


    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        input = InputControl.instance;
        //this should never happen, but in rare cases it does.. 
        if (SaveLoad.instance == null)
        {
            // Fallback that builds a SaveLoad with new game data so the reads below have something
            // to return.
            GameObject saveLoadObj = new GameObject("SAVELOAD");
            SaveLoad saveLoad = saveLoadObj.AddComponent<SaveLoad>();
            saveLoad.Init();
            saveLoad.CreateNewGameData();
        }

        seed = SaveLoad.instance.GetInt("seed");

        // Must come before the node lookups below, since it fills nodes.
        GenerateIslandsForSeed(); // must happen once a seed is set

        // Used directly as a list position, which works because node index equals list position.
        currentLevel = SaveLoad.instance.GetInt("current_level");
        bool currentLevelBeat = SaveLoad.instance.GetAsBool("level_passed");

        //set the correct level to be updated upon globe spin
        selected = nodes[currentLevel];

        // always make it possible to launch the next level.
        if (currentLevelBeat)
        {
            // A passed level unlocks the nodes that follow it; otherwise only the current level
            // can be replayed.
            for (int i = 0; i < selected.nextNodes.Count; i++)
            {
                selected.nextNodes[i].canLaunch = true;
            }
        }
        else
        {
            selected.canLaunch = true;
        }



        //set up nodes visability biased off current level. 
        for (int i = 0; i < nodes.Count; i++)
        {

            // Hides nodes beyond the current level unless they can launch. Example: at level 3
            // with level 3 passed, the nodes after 3 are shown and any later ones stay hidden.
            nodes[i].downstream = (nodes[i].index > currentLevel);
            nodes[i].visible = true;

            if (nodes[i].downstream && !nodes[i].canLaunch)
            {
                nodes[i].visible = false;
            }

         }


        //spawn nodes visible 
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].visible)
            {
                nodes[i].SetModel(globe.transform, levelPrefabs[nodes[i].world]);
            }
        }

        // spawn and visualize paths between nodes
        for (int i = 0; i < nodes.Count; i++)
        {
            // Lines are made only between pairs of visible nodes; each is stored on node i, so
            // selecting node i colours its own links.
            if (!nodes[i].visible)
                continue;

            for (int w = 0; w < nodes[i].nextNodes.Count; w++)
            {
                if (!nodes[i].nextNodes[w].visible)
                    continue;

                // The line is drawn from the next node's position toward node i's.
                GlobeLine line = AddLine(nodes[i].nextNodes[w].model, nodes[i].model);
                nodes[i].lines.Add(line);
            }
        }

        // Reset so the first PromptToLaunchLevel sends OnSelect if the selection can launch.
        couldLaunch = false;
        launchButton.GetComponent<TextMeshProUGUI>().text = string.Empty;

        // locate the ship and globe
        globeHoriz.transform.Rotate(0, -selected.lng, 0);
        // lastSelected starts null, so the first SelectLevel treats this as a new choice and eases
        // from this rotation.
        globeVert.transform.Rotate(90 - selected.lat, 0, 0);
        SetShipToNode(selected);

        //cursor state
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = true;

        StartCoroutine("FadeFromBlack");

        source = SoundUtils.AddAudioSource(gameObject, false);

    }

    /// <summary>
    /// With one ring and ten points, lays out one main node per point on a single latitude band, at
    /// longitudes from 360 down to 100. Odd points other than the last also get an upper side node,
    /// linked to the previous main node, and a lower one linked to the current main node. Example:
    /// arcInc = (180 - 30) / 2 = 75, so lat = 15 + 75 = 90, and halfDegrees = 0.1 * 130 = 13.
    /// </summary>
    private void GenerateIslandsForSeed()
    {
        // singles & doubles
        float rings = 1f;
        float points = 10f;
        float arcEdge = 15f;

        float arcInc = (180f - 2f * arcEdge) / (rings + 1);

        // The field ends up one above the saved value; seeding Random makes the side-node offsets
        // repeat for the same saved seed.
        seed++;
        UnityEngine.Random.seed = seed;

        nodes.Clear();

        int levelCount = 0;
        float halfDegrees = (1f / points) * (GlobeManager.WRAP_DEGREES * .5f);

        LevelNode last = null;
        LevelNode lastOff = null;

        for (int r = 0; r < rings; r++)
        {
            for (int p = 0; p < points; p++)
            {
                // Runs from 0 to 1 across the points: p = 4 gives 4/9 ≈ 0.444.
                float normP = p / (points - 1f);

                float lat = arcEdge + ((r + 1) * arcInc);
                float lng = 360f - (normP * WRAP_DEGREES);

                // Example: p = 4 gives (int)4.44 = 4; p = 9 gives 10, clamped to 9.
                int world = Mathf.Min(9, (int)(normP * NUM_WORLDS));

                // True at p = 1, 3, 5 and 7; p = 9 is odd but is the last point, so it gets no
                // side nodes and links to the previous main node directly.
                bool placeOffNode = p % 2 != 0 && (p != points - 1);
                bool placeConnectToLast = (p % 2 != 0);

                if (p == points - 1)
                    placeConnectToLast = false;

                LevelNode otherWay = null;
                if (placeOffNode)
                {
                    // Integer overload, so the added latitude is a whole number from 15 to 39.
                    float lngWay = UnityEngine.Random.Range(15, 40);
                    otherWay = new LevelNode(this, lat + lngWay, lng + halfDegrees, true, world, levelCount);
                    nodes.Add(otherWay);
                    otherWay.AddEdge(last);
                    levelCount++;
                }

                LevelNode node = new LevelNode(this, lat, lng, false, world, levelCount);

                nodes.Add(node);
                // Example: at p = 1 the main node links to its upper side node rather than to main
                // node 0, so the path passes through that side node; at p = 2 it links to main
                // node 1 and to node 1's lower side node.
                node.AddEdge(otherWay);
                if (!placeConnectToLast)
                    node.AddEdge(last);
                node.AddEdge(lastOff);

                levelCount++;

                LevelNode underNode = null;

                if (placeOffNode)
                {
                    float lngWay = UnityEngine.Random.Range(-15, -40);

                    underNode = new LevelNode(this, lat + lngWay, lng - halfDegrees, true, world, levelCount);
                    nodes.Add(underNode);
                    underNode.AddEdge(node);
                    levelCount++;
                }

                // Null after even points, so only the main node following a side-node point links
                // to the lower side node.
                lastOff = underNode;
                last = node;



            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        SelectLevel();
        SpinGlobe();
        PromptToLaunchLevel();
        SpinCurrentLevel();

    }

    /// <summary>
    /// Makes every node after the first launchable and spawns models for hidden ones; visible stays
    /// unchanged and no lines are added.
    /// </summary>
    public void SetGodMode()
    {
        for (int i = 1; i < nodes.Count; i++)
        {
            nodes[i].canLaunch = true;
        }
        for (int i = 0; i < nodes.Count; i++)
        {

            if (!nodes[i].visible)
            {
                nodes[i].SetModel(globe.transform, levelPrefabs[nodes[i].world]);
            }

        }
    }

    void SpinCurrentLevel()
    {
        // Only a launchable selection spins, at 90 degrees per second.
        if (selected.canLaunch)
            selected.model.transform.Rotate(0, Time.deltaTime * 90f, 0);
    }

    public void PromptToLaunchLevel()
    {
        canLaunch = selected.canLaunch && !launchingLevel;
        // On the frame launching becomes possible, sets the button text and broadcasts OnSelect to
        // the launch panel; on the frame it stops, clears the text and broadcasts OnDeselect.
        if (canLaunch && !couldLaunch)
        {
            couldLaunch = true;
            launchButton.GetComponent<TextMeshProUGUI>().text = "Go Here";
            launchPanel.BroadcastMessage("OnSelect", SendMessageOptions.DontRequireReceiver);
        }
        else if (!canLaunch && couldLaunch)
        {
            couldLaunch = false;
            launchButton.GetComponent<TextMeshProUGUI>().text = string.Empty;
            launchPanel.BroadcastMessage("OnDeselect", SendMessageOptions.DontRequireReceiver);
        }
    }

    void SpinGlobe()
    {
        // Eases toward 1 with a smoothing time of 0.8 seconds, driving both slerps below.
        smoothSlerp = Mathf.SmoothDamp(smoothSlerp, 1f, ref slerpVel, 0.8f);

        Vector3 h = new Vector3(0, -selected.lng, 0);
        Quaternion hq = Quaternion.Euler(h);

        // The target tilt is 70 minus the node's latitude.
        Vector3 v = new Vector3(70 - selected.lat, 0, 0);
        Quaternion vq = Quaternion.Euler(v);

        globeHoriz.transform.localRotation = Quaternion.Slerp(prevHoriz, hq, smoothSlerp);
        globeVert.transform.localRotation = Quaternion.Slerp(prevVert, vq, smoothSlerp);

    }

    void SelectLevel()
    {
        timeSinceSelected += Time.deltaTime;

        // A quarter-second cooldown between axis moves; mouse clicks are not rate-limited.
        if (timeSinceSelected > 0.25f && !inputPaused)
        {
            float h = input.combinedHorizontalAxis;
            float v = input.combinedVerticalAxis;

            // A 0.1 dead zone keeps small stick drift from changing the selection.
            bool right = h > 0.1f;
            bool left = h < -0.1f;
            bool up = v > 0.1f;
            bool down = v < -0.1f;

            LevelNode next = null;
            next = selected.GetNextNode(right, left, up, down);

            if (next != null)
            {
                // Earlier nodes and the current level can always be picked; later ones only if
                // they can launch.
                if (!next.downstream || next.index == currentLevel)
                    selected = next;
                else if (next.canLaunch)
                    selected = next;
            }
        }

        //find by ray cast input
        if (input.mouseLeftButtonPress)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(input.mousePosition);

            if (Physics.Raycast(ray, out hit, 100.0f))
            {
                for (int i = 0; i < nodes.Count; i++)
                {

                    // Matches the hit by model name. Clicking the node that is already selected
                    // asks to launch; clicking any other node selects it.
                    if (nodes[i].modelName == hit.transform.name)
                    {
                        if (selected.index == i)
                            AskToLaunchLevel();
                        else
                            selected = nodes[i];

                        break;
                    }
                }
            }
        }

        // do all spin things if level has index changed
        if (selected != lastSelected)
        {
            // Restarts the cooldown and the globe's ease from its present rotation.
            timeSinceSelected = 0f;
            smoothSlerp = 0f;
            prevHoriz = globeHoriz.transform.localRotation;
            prevVert = globeVert.transform.localRotation;
            source.PlayOneShot(selectedClip, 0.1f);
            lastSelected = selected;

            SetLaunchUIToNode(selected);

            // visualize path to travel
            for (int i = 0; i < allLines.Count; i++)
            {
                // Resets every line to grey, then colours the selection's links red.
                allLines[i].SetMaterial(greyLinesMat);
            }

            for (int i = 0; i < selected.lines.Count; i++)
            {
                selected.lines[i].SetMaterial(redLinesMat);
            }

            // visualize other paths you can explore
            if (!nodes[currentLevel].canLaunch)
            {
                // A passed current level, which cannot launch, shows its links in green; this runs
                // after the red pass, so shared lines end up green.
                for (int i = 0; i < nodes[currentLevel].lines.Count; i++)
                {
                    nodes[currentLevel].lines[i].SetMaterial(greenLinesMat);
                }
            }

        }
    }

    void SetShipToNode(LevelNode node)
    {
        // The first and last worlds sit the ship further out (1.1 against 0.9).
        if (node.world == 0 || node.world == NUM_WORLDS - 1)
        {
            shipRadiusOffset.localPosition = new Vector3(1.1f, 0, 0);
        }
        else
        {
            shipRadiusOffset.localPosition = new Vector3(0.9f, 0, 0);
        }

        // Resetting to identity first makes the rotation absolute rather than added to the
        // previous node's.
        shipRoot.localRotation = Quaternion.identity;
        shipRoot.Rotate(node.lat, node.lng, 0);
    }


    void SetLaunchUIToNode(LevelNode node)
    {

        if (node.world == 0 || node.world == NUM_WORLDS - 1)
        {
            levelMarkerOffset.localPosition = new Vector3(0, 1.1f, 0);
        }
        else
        {
            levelMarkerOffset.localPosition = new Vector3(0, 0.7f, 0);
        }

        levelMarker.localRotation = Quaternion.identity;
        levelMarker.Rotate(node.lat, node.lng, 0);

        levelMarkerTitle.text = node.GetLevelMessage(); 
        levelMarkerSubTitle.text = node.GetLevelName();
        // Gold for a launchable node, red otherwise.
        levelMarkerTitle.color = node.canLaunch ? new Color(1, 0.81f, 0.062f) : Color.red;
        levelMarkerInstructions.text = node.canLaunch ? "Travel Here" : string.Empty;
    }

    public void PauseInput()
    {
        inputPaused = true;
    }

    public void UnPauseInput()
    {
        inputPaused = false;
        // Clearing couldLaunch makes the next PromptToLaunchLevel send OnSelect again.
        couldLaunch = false;
    }

    public void BackToMainMenu()
    {
        Application.LoadLevel("startup");
    }

	public void AskToLaunchLevel()
	{
		// Pauses axis selection and shows tabbed panel 1; TryLaunchLevel checks canLaunch again
		// before loading.
		if(canLaunch)
		{
			inputPaused = true;
			tabbedPanels.ShowPanel(1);
		}
	}

	public void TryLaunchLevel()
	{
		if (canLaunch)
			LaunchLevel();
	}

    void LaunchLevel()
    {
        source.PlayOneShot(launchLevelClip, 0.30f);
        confirmLaunchPanel.SetActive(false);
        loadingPanel.SetActive(true);

        // canLaunch turns false on the next PromptToLaunchLevel, so no second launch can follow.
        launchingLevel = true; //stop controls so level loads correctly

        SaveLoad save = SaveLoad.instance;
        // The next Start reads this as current_level with level_passed 0, so that node is the one
        // that can launch.
        save.SetInt("current_level", selected.index);
        save.SetInt("level_passed", 0);
        save.SetInt("current_level_biome", selected.world);
        save.SetAsBool("current_level_sidequest", selected.sidequest);
        save.SaveCurrentGame();

        Application.LoadLevel("procedural_level");
    }

	IEnumerator FadeFromBlack()
	{
		// Fades out over one second; Lerp clamps t, so alpha reaches exactly 0 and the loop ends.
		black.alpha = 1f;
		float blendTime = 1f;
		float timer = 0;
		while(true)
		{

			timer += Time.deltaTime;
			float t = timer / blendTime;
			float alpha = Mathf.Lerp(1, 0, t);

			black.alpha = alpha;
			if (alpha <= 0)
			{
				launchingLevel = false;
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Makes a new object at the source model's local pose under the same parent and draws an
	/// 11-point line in its local space. The line runs between points 0.3 above each model.
	/// Vector3.Slerp treats the points as vectors from the world origin, so the middle points curve
	/// around that origin instead of following a straight chord.
	/// </summary>
	GlobeLine AddLine(GameObject from, GameObject to)
    {
        GameObject lineObject = new GameObject("lineRenderer");
        lineObject.transform.parent = from.transform.parent;
        lineObject.transform.localPosition = from.transform.localPosition;
        lineObject.transform.localRotation = from.transform.localRotation;
        // From here on, from is the new object, which shares the model's parent and local pose, so
        // b is still measured at the model.
        from = lineObject;

        LineRenderer line = from.AddComponent<LineRenderer>();

        Vector3 a = to.transform.position + to.transform.up * 0.3f;
        Vector3 b = from.transform.position + from.transform.up * 0.3f;

        line.useWorldSpace = false;

        Transform t = from.transform;

        int segs = 10;
        // Ten segments need 11 vertices; the end points are set exactly and the nine inner ones
        // use t = 0.1 to 0.9.
        line.SetVertexCount(segs + 1);
        float s = 1f / (float)segs;
        line.SetPosition(0, t.InverseTransformPoint(a));
        for (int i = 1; i < segs; i++)
        {
            Vector3 point = Vector3.Slerp(a, b, s * i);
            point = from.transform.InverseTransformPoint(point);
            line.SetPosition(i, point);
        }
        line.SetPosition(segs, t.InverseTransformPoint(b));
        line.SetWidth(1.5f, 1.5f);
        line.enabled = true;

        GlobeLine globeLine = new GlobeLine();
        globeLine.line = line;
        // The u scale grows with the line's length, at 0.7 per world unit.
        globeLine.uvScale = new Vector2((a - b).magnitude * 0.7f, 1);

        allLines.Add(globeLine);
        return globeLine;
    }
}
