/*
 * Drives the in-game HUD each frame from the player handed in through AssignPlayerToHUD: the
 * health number, resource bars, hunger icons, air bubbles, pain and low-health overlays, a target
 * health bar and a minimap. HUDBar caches a RectTransform and its starting width, then scales that
 * width by value over maximum, so Init must run before Update. The minimap texture is built lazily
 * once the terrain biome is initialized. Terrain chunks queued through UpdateChunkMinimap are
 * drawn from their top-down voxel colours on later frames. Per-player updates are skipped while
 * player is null, but the minimap keeps running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using radium;

/// <summary>
/// Inspector-configured bar whose width tracks a value as a fraction of a fixed maximum; because
/// the HUD holds it in plain fields, calls such as manaBar.Update change the stored field directly.
/// </summary>
[System.Serializable]
public struct HUDBar {
    public GameObject bar;
    public float currentValue;

    /// <summary>
    /// Reciprocal of the maximum, stored so Update and GetPercentProgress multiply instead of
    /// divide; a maxVal of zero makes it infinite.
    /// </summary>
    private float invMaxVal;
    private RectTransform rectTransform;
    /// <summary>
    /// Size read from the RectTransform at Init; every Update scales from this and not from the
    /// current size, so repeated updates never shrink the bar cumulatively.
    /// </summary>
    private Vector2 sizeOrig;
    private Vector2 size;

    /// <summary>
    /// Must be called before Update or GetPercentProgress, since both rely on rectTransform and
    /// invMaxVal; the bar's sizeDelta at this moment is taken as its full-width size.
    /// </summary>
    public void Init (float val, float maxVal)
    {
        invMaxVal = 1.0f / maxVal;
        sizeOrig = new Vector2();
        size = new Vector2();
        rectTransform = bar.GetComponent<RectTransform>();
        sizeOrig = rectTransform.sizeDelta;
    }

    // Set the bar based on the percentage between curr and max
    public void Update (float val)
    {
        // With maxVal 100 and an original width of 200, val 40 gives p 0.4 and a width of 80, with
        // the height kept from sizeOrig; values above the maximum widen the bar past its original
        // size.
        float p = val * invMaxVal;

        size = sizeOrig;
        size.x = p * sizeOrig.x;
        rectTransform.sizeDelta = size;

        currentValue = val;
    }

    /// <summary>
    /// Fraction of the maximum for the last value passed to Update; for example, 40 of 100 returns
    /// 0.4.
    /// </summary>
    public float GetPercentProgress ()
    {
        return currentValue * invMaxVal;
    }
}

public class ArgonHUD : MonoBehaviour {

    #region Exposed Variables

    /// <summary>
    /// Set in Awake so other code can reach the most recently awakened HUD without holding a
    /// reference.
    /// </summary>
    public static ArgonHUD instance;

    public GameObject hudPanel;
    [Header("Player Health")]
    public FPSPlayer player;
    public AnimatedNumerals healthNumber;
    /// <summary>
    /// Last rounded-up hit point count sent to healthNumber; it is compared each frame so that
    /// targetValue is only reset on a change.
    /// </summary>
    private int lastHitPoints;

    [Header ("Player Resource Bars")]
    public HUDBar manaBar;
    public HUDBar manaMaxBar;
    public HUDBar adamantBar;
    public HUDBar flamestoneBar;

    [Header("Mini Map")]
    public bool showMap;
    public Texture2D miniMapColors;
    public Image miniMap;
    public RectTransform playerIcon;

    [Header("Hunger")]
    public RectTransform stomach;
    public Image stomachImage;
    public Image stomachTimer;
    public Image backupStomachImage;

    [Header("Current Spell")]
    public Image currentSpellImage;

    [Header("Drowning")]
    public GameObject bubbles;
    public GameObject[] bubbleList;

    [Header("Pain")]
    public Image painImage;
    public CanvasGroup painFadeObj;
    public CanvasGroup lowHealthFadeObj;
    private FPSMovement fpsMovement;
    public AudioClip lowHealthClip;
    public RectTransform heartIcon;
    /// <summary>
    /// Looping low-health sound created in Start; UpdatePainScreen sets its play flag every frame.
    /// </summary>
    private AudioLoopFader lowHealthFader;
    /// <summary>
    /// Set from outside; while true, the low-health loop stays silent whatever the hit points are.
    /// </summary>
    [HideInInspector] public bool deadForAWhile;
    /// <summary>
    /// True while the player was underwater on the previous frame, so all bubbles are re-shown only
    /// on the first frame of a new dive.
    /// </summary>
    private bool wasDrowning;
    private PlayerAudio playerAudio;

    /// <summary>
    /// When null, the target health bar is hidden; when set, its damageable drives the bar's fill.
    /// </summary>
    [HideInInspector] public AITarget currentTarget;
    [Header ("Target Health Bar")]
    public GameObject targetHealthBarBg;
    public GameObject targetHealthBar;
    private RectTransform tgtHealthBarRectTrans;
    private RectTransform tgtHealthBarBgRectTrans;
    /// <summary>
    /// Full-width size of the target bar, captured in Start; the fill is scaled from it each frame.
    /// </summary>
    private Vector2 tgtHealthBarSizeOrig;
    private Vector2 tgtHealthBarSize;

    #endregion

    #region Private Variables

    private PlayerInventory inventory;
    private TerrainManager terrain;
    private bool mapInitialized;
    private Texture2D mapTex;
    private Color32[] mapColors;
    private Sprite mapSprite;
    /// <summary>
    /// Fill colour for the whole map before any chunk is drawn, and for columns with no solid block
    /// above water level.
    /// </summary>
    private Color32 grey = new Color32(20, 20, 128, 64);
    
    /// <summary>
    /// Palette read from miniMapColors in Start and indexed by block id times two in
    /// AddChunkToMiniMap.
    /// </summary>
    private Color[] materialColors;

    /// <summary>
    /// Scratch buffer holding one colour per chunk column, reused for every chunk; it is sized when
    /// the map is initialized.
    /// </summary>
    private Color[] chunkColors;

    /// <summary>
    /// Chunks waiting to be drawn; because this is a stack, the most recently queued chunk is drawn
    /// first.
    /// </summary>
    private Stack<TerrainChunk> chunksToAddToMap;

    /// <summary>
    /// Tints for the pain overlay image, chosen by damage type in UpdatePainScreen; all of them
    /// share 0.7 alpha.
    /// </summary>
    private Color bludgeonPainColor = new Color( 1.0f, 0.0f, 0.0f, 0.7f );
    private Color firePainColor = new Color( 1.0f, 0.5f, 0.0f, 0.7f );
    private Color energyPainColor = new Color( 1.0f, 0.0f, 0.3f, 0.7f );
    private Color acidPainColor = new Color( 0.0f, 1.0f, 0.1f, 0.7f );

    #endregion

    /// <summary>
    /// Registers the static instance early, so scripts that read ArgonHUD.instance in their Start
    /// find it.
    /// </summary>
    void Awake ()
    {
        instance = this;
    }

    /// <summary>
    /// Caches the singletons and the target bar's original size; materialColors and
    /// chunksToAddToMap must exist before the first Update, which uses both.
    /// </summary>
    void Start ()
    {
        playerAudio = PlayerAudio.instance;

        terrain = TerrainManager.instance;
        tgtHealthBarSizeOrig = new Vector2();
        tgtHealthBarSize = new Vector2();

        tgtHealthBarBgRectTrans = targetHealthBarBg.GetComponent<RectTransform>();
        tgtHealthBarRectTrans = targetHealthBar.GetComponent<RectTransform>();
        tgtHealthBarSizeOrig = tgtHealthBarRectTrans.sizeDelta;

        materialColors = miniMapColors.GetPixels();

        chunksToAddToMap = new Stack<TerrainChunk>();

        lowHealthFader = SoundUtils.AddLoopFader(gameObject, lowHealthClip, false, 1.0f, 5.0f);
        lowHealthFader.maxVolume = 1.5f;
    }

    /// <summary>
    /// Binds the HUD to a newly spawned player; until this runs, Update only refreshes the minimap.
    /// The health readout starts at the rounded-up hit points, and each HUDBar is initialized with
    /// the inventory maximum for its resource, with the mana bar and its max bar sharing the same
    /// mana maximum.
    /// </summary>
    public void AssignPlayerToHUD (FPSPlayer spawnedPlayer)
    {
        player = spawnedPlayer;
        fpsMovement = player.fpsMovement;
        inventory = player.GetComponent<PlayerInventory>();

        lastHitPoints = Mathf.CeilToInt(player.damageable.hitPoints);
        healthNumber.SetValue(lastHitPoints);
        healthNumber.targetValue = Mathf.CeilToInt(player.damageable.hitPoints);

        manaBar.Init(player.GetMana(), inventory.GetResourceMax(Collectables.MANA));
        manaMaxBar.Init(inventory.GetResourceAmount(Collectables.MANA), inventory.GetResourceMax(Collectables.MANA));
        adamantBar.Init(inventory.GetResourceAmount(Collectables.ADAMANT), inventory.GetResourceMax(Collectables.ADAMANT));
        flamestoneBar.Init(inventory.GetResourceAmount(Collectables.FLAMESTONE), inventory.GetResourceMax(Collectables.FLAMESTONE));
    }
	
	/// <summary>
	/// UpdateMiniMap runs ahead of the player check so the map can be built before a player is
	/// assigned.
	/// </summary>
	void Update ()
    {
        UpdateMiniMap();

        if ( player == null ) return;

        UpdateHealthBar();
        UpdateHUDBars();
        UpdateHunger();
        UpdateAirBubbles();
        UpdateTargetHealthBar();
        UpdatePainScreen();
    }

    private void UpdateAirBubbles ()
    {
        bool shouldUpdateAirBubbles = false;

        // Hidden by default every frame, and re-shown below only while the percentage is above the
        // threshold.
        bubbles.SetActive( false );

        // Larger values hide more bubbles; at 0.01 or below the player counts as not drowning and
        // the group stays hidden.
        float bubblePercentage = fpsMovement.UnderwaterPercentTillDamaged();

        if ( bubblePercentage > 0.01f ) {
            if ( !wasDrowning ) {
                for ( int i = 0; i < bubbleList.Length; ++i ) {
                    bubbleList[i].SetActive( true );
                }
                wasDrowning = true;
            }

            bubbles.SetActive( true );

            shouldUpdateAirBubbles = true;
        }
        else {
            wasDrowning = false;
        }

        if ( shouldUpdateAirBubbles ) {
            for ( int i = 0; i < bubbleList.Length; ++i ) {
                // Bubble i is hidden once its share i/Length falls below the percentage: with 5
                // bubbles and 0.5, bubbles 0 to 2 (0, 0.2 and 0.4) hide while 3 and 4 stay.
                float t = (float)i / (float)bubbleList.Length;
                bool enableBubble = t < bubblePercentage;

                // The sound plays only for a bubble that is still active but about to be hidden,
                // so each pop is heard once.
                if ( enableBubble && bubbleList[i].activeSelf ) {
                    playerAudio.PlayBubbleSound(bubblePercentage);
                }

                bubbleList[i].SetActive(!enableBubble);
            }
        }
    }

    private void UpdatePainScreen ()
    {
        // The pain overlay's opacity follows the player's painAmount directly.
        painFadeObj.alpha = player.painAmount;

        // Damage types not listed here leave the previous tint in place.
        switch ( player.painType ) {
            case DamageType.FIRE:
                painImage.color = firePainColor;
                break;
            case DamageType.BLUDGEON:
                painImage.color = bludgeonPainColor;
                break;
            case DamageType.ACID:
                painImage.color = acidPainColor;
                break;
            case DamageType.ENERGY:
                painImage.color = energyPainColor;
                break;
        }

        // Hit points are truncated here, so 25.7 counts as 25 and already triggers the low-health
        // effects.
        int health = (int)player.damageable.hitPoints;
        lowHealthFader.play = health <= 25 && !deadForAWhile;

        // Thresholds: 10 or less gives the full overlay, 11 to 25 gives half, and above 25 gives
        // none.
        if ( health <= 10 ) {
            lowHealthFadeObj.alpha = 1.0f;
        }
        else if ( health <= 25 ) {
            lowHealthFadeObj.alpha = 0.5f;
        }
        else {
            lowHealthFadeObj.alpha = 0.0f;
        }

        // Beating heart icon
        float baseScale = 0.83f;
        // Unscaled time keeps the beat going while timeScale is zero; the absolute sine makes the
        // scale swing between 0.83 and about 0.913.
        float dynBeatScale = (1.0f + Mathf.Abs( Mathf.Sin(Time.unscaledTime * 4.0f)  * 0.1f )) * baseScale;
        // The heart pulses only below 15 hit points; otherwise it stays at the base scale.
        heartIcon.localScale = (health >=  15 ) ? Vector3.one * baseScale : new Vector3(dynBeatScale, dynBeatScale, dynBeatScale);
    }

    private void UpdateHealthBar ()
    {
        // Rounded up so any fraction of a hit point still shows; for example, 0.2 displays as 1.
        int nearestHitPoints = Mathf.CeilToInt(player.damageable.hitPoints);
        if ( lastHitPoints != nearestHitPoints ) {
            healthNumber.targetValue = nearestHitPoints;
            lastHitPoints = nearestHitPoints;
        }
    }

    /// <summary>
    /// Each bar is rescaled every frame from its current source value, measured against the maximum
    /// captured at assignment.
    /// </summary>
    private void UpdateHUDBars ()
    {
        manaBar.Update( player.GetMana() );
        manaMaxBar.Update( inventory.GetResourceAmount(Collectables.MANA) );
        adamantBar.Update( inventory.GetResourceAmount(Collectables.ADAMANT) );
        flamestoneBar.Update( inventory.GetResourceAmount(Collectables.FLAMESTONE) );
    }

    private void UpdateMiniMap ()
    {
        // Built once, on the first frame the current biome reports initialized; the texture has
        // one pixel per world column and is worldExtents.x wide by worldExtents.z tall.
        if ( !mapInitialized && terrain.currentBiome.initialized ) {
            mapInitialized = true;

            int width = terrain.worldExtents.x;
            int height = terrain.worldExtents.z;
            int size = width * height;

            mapTex = new Texture2D(width, height);
            mapColors = new Color32[size];

            chunkColors = new Color[terrain.data.chunkDim.x * terrain.data.chunkDim.z];

            for (int i = 0; i < size; ++i) {
                mapColors[i] = grey;
            }

            mapTex.filterMode = FilterMode.Point;

            mapTex.SetPixels32(mapColors);
            mapTex.Apply();

            // The sprite covers the whole texture, with a bottom-left pivot and 128 pixels per
            // unit.
            mapSprite = Sprite.Create(mapTex, new Rect(0.0f, 0.0f, width, height), new Vector2(0.0f, 0.0f), 128.0f);

            miniMap.sprite = mapSprite;
            // Opaque white, so the image shows the texture colours untinted.
            miniMap.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }

        // In the editor, queued chunks are not drawn, so the map keeps its initial fill there.
        if ( Application.isEditor ) return;

        // Drains every queued chunk in one frame and uploads the texture after each one.
        while ( chunksToAddToMap.Count > 0 ) {
            AddChunkToMiniMap( chunksToAddToMap.Pop() );
            mapTex.Apply();
        }
    }

    /// <summary>
    /// Queues a chunk for drawing; its pixels are written on a later Update, not here.
    /// </summary>
    public void UpdateChunkMinimap (TerrainChunk chunk)
    {
        chunksToAddToMap.Push ( chunk );
    }

    /// <summary>
    /// Draws one chunk into the minimap: for every (x,z) column it scans down from y 255 and takes
    /// the colour of the first non-empty voxel above waterLevel, or grey if the scan reaches
    /// waterLevel.
    /// </summary>
    private void AddChunkToMiniMap (TerrainChunk chunk)
    {
        IntVec3 m_loc = new IntVec3();

        byte block;

        int i = 0;
        int w = terrain.data.chunkDim.x;
        int l = terrain.data.chunkDim.z;

        // Find the highest block for each (x,z)
        for ( m_loc.x = 0; m_loc.x < w; ++m_loc.x ) {
            // i advances once per column, with x in the outer loop and z descending, so
            // chunkColors holds each x run in reverse z order.
            for ( m_loc.z = l-1; m_loc.z >= 0; --m_loc.z, ++i ) {
                for ( m_loc.y = 255; m_loc.y >= terrain.waterLevel; --m_loc.y ) {
                    if ( m_loc.y == terrain.waterLevel ) {
                        chunkColors[i] = grey;
                        break;
                    }
                    else {
                        block = chunk.voxels.GetVoxel(m_loc);

                        // Block id 0 is treated as empty and skipped.
                        if ( block == 0 ) continue;

                        // Palette entries are read at even indices only, two per block id.
                        Color c = materialColors[block * 2];
                        chunkColors[i] = c;
                        break;
                    }
                }
            }
        }

        // The texture column comes from the chunk's world z offset counted back from the far edge,
        // and the texture row from its world x offset; with worldExtents.z 256, wsOffset.z 32 and
        // w 16, x is 208.
        int x = terrain.worldExtents.z - chunk.wsOffset.z - w;
        int z = chunk.wsOffset.x;

        // SetPixels reads chunkColors in rows of w colours, so when chunkDim.x equals chunkDim.z
        // each chunk x becomes one texture row, with z reversed along it.
        mapTex.SetPixels(x, z, w, l, chunkColors);
    }

    /// <summary>
    /// Places the target bar at the viewport point two units above the target by setting both
    /// anchors there, since anchors use the same 0 to 1 range as viewport coordinates.
    /// </summary>
    private void UpdateTargetHealthBar ()
    {
        if (currentTarget == null ) {
            targetHealthBarBg.SetActive(false);
            return;
        }

        targetHealthBarBg.SetActive(true);

        // Turn on and position health bar in world and on screen spaces
        Vector3 worldPos = currentTarget.targetTransform.position;
        worldPos.y += 2.0f;

        Vector2 viewportPoint = Camera.main.WorldToViewportPoint(worldPos);
        tgtHealthBarBgRectTrans.anchorMin = viewportPoint;
        tgtHealthBarBgRectTrans.anchorMax = viewportPoint;

        // Update target health bar
        float t = (currentTarget.damageable.hitPoints / currentTarget.damageable.maxHitPoints);

        tgtHealthBarSize = tgtHealthBarSizeOrig;
        tgtHealthBarSize.x = t * tgtHealthBarSizeOrig.x;
        tgtHealthBarRectTrans.sizeDelta = tgtHealthBarSize;
    }

    /// <summary>
    /// Shows the backup item's icon when one exists, and shows either the current stomach item with
    /// a radial timer or, when the stomach is empty, a pulsing stomach.
    /// </summary>
    private void UpdateHunger ()
    {
        if ( player.backupItem != null ) {
            backupStomachImage.enabled = true;
            backupStomachImage.sprite = player.backupItem.icon;
        }
        else {
            backupStomachImage.enabled = false;
        }

        float defaultScale = 2.543047f;

        if (player.stomach.amountLeft > 0.0f) {
            stomachImage.enabled = true;
            stomachImage.sprite = player.stomach.item.icon;
            // amountLeft drives the timer directly; Image.fillAmount is clamped to the 0 to 1
            // range.
            stomachTimer.fillAmount = player.stomach.amountLeft;

            stomach.localScale = Vector3.one * defaultScale;
        }
        else {
            stomachImage.enabled = false;

            float baseScale = defaultScale;
            // The same pulse as the heart icon: the scale swings between the default and 10%
            // larger, on unscaled time.
            float dynamicScale = (1.0f + Mathf.Abs( Mathf.Sin(Time.unscaledTime * 4.0f) * 0.1f )) * baseScale;
            stomach.localScale = new Vector3(dynamicScale, dynamicScale, dynamicScale);
        }
    }
}
