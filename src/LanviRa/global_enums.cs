/*
 * Declares the shared enumerations, input action ids and plain data structs that the rest of the
 * program passes around; none of them holds methods or shared state. The global types cover quest
 * progression, AI state labels, spells, pooled object kinds, loot tiers and voxel terrain records
 * such as ray-cast results, light nodes and destroy requests. Further groups sit in the LanviRa,
 * TMPro and ScionEngine namespaces: a four-corner color gradient, text-layout enums and records,
 * and camera and post-processing settings. Most enums use implicit numbering, so inserting or
 * reordering a member changes the integer value of every member after it.
 */
using UnityEngine;
using radium;

/// <summary>
/// Members number implicitly from FIND_BITUMEN (0) to KILL_THE_PRIME_TORMENT (33) in declaration
/// order. A member added mid-list shifts every later value, which breaks any code that compares or
/// stores quests as integers.
/// </summary>
public enum Quest{
	FIND_BITUMEN,
	CRAFT_FUEL,
	FIND_SPIRIT_TREE,
	MEDITATE_ON_TREE,
	LEAVE_ISLAND,
	FIND_DARK_TEMPLE,
	GET_SILK_WEB,
	FIND_PEAK_TREE,
	SUMMON_SILKEN_MOTHER,
	KILL_SILKEN_MOTHER,
	GET_TOP_MOTHERS_TREE,
	LEAVE_FLORID_PEAKS,
	FIND_HORIKS_TOMB,
	GET_HORIKS_CROWN,
	FIND_WASTE_TREE,
	SUMMON_HORIK,
	KILL_HORIK,
	GET_TOP_HORIKS_TREE,
	LEAVE_GOLDEN_WASTE,
	FIND_MOTTLED_SLAG,
	GET_PUTRID_BILE,
	FIND_SLAG_TREE,
	SUMMON_BLOAT,
	KILL_BLOAT,
	GET_TOP_BLOAT_TREE,
	LEAVE_MOTTLED_SLAG,
	FIND_PAZUZUS_ABBEY,	
	GET_GOLDEN_SHACKLES,
	FIND_CLIFF_TREE,
	GET_TOP_PAZUZU_TREE,
	LEAVE_SINKING_CLIFFS,
	SCALE_THE_GREAT_STUMP,
	SUMMON_THE_PRIME_TORMENT,
	KILL_THE_PRIME_TORMENT
}

/// <summary>
/// Values are pinned explicitly from 0 to 16 with no gaps. Members can therefore be reordered in
/// source without changing their integers, but each new label needs an unused number.
/// </summary>
public enum StateLabel{
	Idle = 0,
	Patrol = 1,
	Attack = 2,
	Die = 3,
	Aim = 4,
	Spin = 5,
	Slide = 6,
	Aggro = 7,
	Start = 8,
	End = 9,
	Grab = 10,
	Return = 11,
	Hold = 12,
	Grounded = 13,
	Falling = 14,
	Swimming = 15,
	Flying = 16
}

public enum Spell{
	SPARK_SHOT,
	ZAP,
	BOLT,
	SEEKERS,
	SWARM,
	BLOCK_SHOT,
	SCORCH,
	INFERNO,
	FLAME_BURST
}

/// <summary>
/// TINY is declared after LARGE and holds 2, so integer order is SMALL, LARGE, TINY rather than
/// size order; do not compare sizes with &lt; or &gt;.
/// </summary>
public enum TerrainBombSize{
	SMALL,
	LARGE,
	TINY
}

public enum InteractionType{
	COLLECT_OR_USE,
	USE,
	COLLECT
}

/// <summary>
/// Shares member names with MagicType but in a different order: here EARTH is 0, FIRE 1 and ENERGY
/// 2, while in MagicType ENERGY is 0, EARTH 1 and FIRE 2. Casting one enum to the other through int
/// therefore lands on the wrong element, so map them by name.
/// </summary>
public enum Wand{
	EARTH,
	FIRE,
	ENERGY
}

/// <summary>
/// Has 42 members, numbered from 0 (TERRAIN_DEBRIS) to 41 (FIRE_SHOT). SPARK_SHOT, BLOCK_SHOT,
/// FLAME_BURST and BOLT also appear in Spell, but with other values (for example BOLT is 32 here
/// and 2 in Spell), so the two enums cannot be cast into each other.
/// </summary>
public enum PooledType{
	TERRAIN_DEBRIS,
	FIREBALL,
	ITEMDROP,
	SEEKER,
	PUMMEL,
	LANTERN,
	ACIDBALL,
	PREFAB_SEEDER,
	RUBY_GEMSTONE,
	EMERALD_GEMSTONE,
	DIAMOND_GEMSTONE,
	RUBY_SHARD,
	EMERALD_SHARD,
	DIAMOND_SHARD,
	SPIRIT_DUST,
	FIREBALL_FAST,
	FIRE_SPREAD_EFFECT,
	ENERGY_SPREAD_EFFECT,
	ACID_SPREAD_EFFECT,
	FLAME_BURST,
	ZAP_SHOT,
	BOLT_RAIN,
	SPARK_SHOT,
	FAST_FIRE_SPREAD_EFFECT,
	TERRAIN_LOOT,
	INFERNO_SHOT,
	TREASURE_CHEST,
	BLOCK_SHOT,
	VITAL_TWIG,
	CHARRED_SWITCH,
	SWARM_WASP,
	SCORCH_FLAME,
	BOLT,
	DARKBALL,
	INFERNO_AI,
	POPPER_EGG,
	POPPER,
	ACID_SHOT,
	BAT,
	SPIKE_SHOT,
	ENEMY_INFERNO,
	FIRE_SHOT
}

public enum MagicType{
	ENERGY,
	EARTH,
	FIRE
}

/// <summary>
/// FAST_FIRE (2) comes after ACID (1), so FIRE and FAST_FIRE are not adjacent values.
/// </summary>
public enum VoxelEffectType{
	FIRE,
	ACID,
	FAST_FIRE,
	SMALL_ACID
}

/// <summary>
/// touchedVoxel and touchedPhysx tell which of voxelHit and physxHit describe a real contact; check
/// those flags before reading either raw hit.
/// </summary>
public struct TotalRayCastHit{
	public bool touchedVoxel;
	public bool touchedPhysx;
	public bool useVoxelRay;
	
	public Vector3 point;
	public Vector3 normal;
	
	public VoxelRayCastHit voxelHit;
	public RaycastHit physxHit;
}

public enum VibrationMotor{
	LEFT,
	RIGHT
}

/// <summary>
/// NEG_Y is 3 here, while VineDirection below reuses five of these names without POS_Y and puts
/// NEG_Y at 0, so values of the two enums do not line up.
/// </summary>
public enum Neighbor{
	POS_X,
	NEG_X,
	POS_Y,
	NEG_Y,
	POS_Z,
	NEG_Z
}
public enum VineDirection{
	NEG_Y,
	POS_X,
	NEG_X,
	POS_Z,
	NEG_Z
}

/// <summary>
/// SUPER_EASY (6) and CUSTOM (7) come after HARD_BOSS (5), so integer order does not follow
/// difficulty.
/// </summary>
public enum LootBundle{
	EASY_ENEMY,
	MED_ENEMY,
	HARD_ENEMY,
	EASY_BOSS,
	MED_BOSS,
	HARD_BOSS,
	SUPER_EASY,
	CUSTOM
}

/// <summary>
/// Because this is a value type it is copied on assignment, so editing a node read out of a list
/// changes only the copy, not the stored entry.
/// </summary>
public struct LightNode {
	public TerrainChunk chunk;
	public IntVec3 pos;
	public int idx;
}

public struct GrassLocation {
	public Vector3 pos;
	public float rot;
	public float rotX;
	/// <summary>
	/// As a byte, model fits only indices 0 to 255; an int cast into it above 255 wraps unless
	/// checked.
	/// </summary>
	public byte model;

	public int lightIdx;
}

public struct VoxelAssetLocation {
	public IntVec3 pos;
	public ScatterSet set;
	public int model_idx;
}

/// <summary>
/// Pairs a Vector3 contact point and normal with the IntVec3 cell that was hit.
/// </summary>
public struct VoxelRayCastHit{
	public float distance;
	public Vector3 point;
	public Vector3 normal;
	public IntVec3 voxelPosition;
	public int material;
}

/// <summary>
/// chunk and coord together locate the voxel to remove.
/// </summary>
public struct VoxelToDestroy{
	public TerrainChunk chunk;
	public IntVec3 coord;
	public Vector3 impulse;
	public bool spawnDebris;
}

public enum GemOption
{
	CRUSH,
	MERGE,
	IMBUE,
	APPLY,
	CANCEL
}

public enum Orientation{
	ONTOP,
	BELOW,
	SIDES,
	ANY
}

public enum VoxelLandmark{
	SPIRIT_TREE,
	QUEST_LANDMARK,
	BOSS_SPAWN
}
namespace LanviRa
{
	/// <summary>
	/// Holds four corner colors and has no blending logic of its own.
	/// </summary>
	public struct QuadGradient
	{
		public Color TopLeft;
		public Color TopRight;
		public Color BottomLeft;
		public Color BottomRight;
	}
}
/// <summary>
/// Each constant is a literal Rewired action id, so it must equal the id of the same-named action
/// in the Rewired input setup. The ids are not in declaration order and skip 17 and 18. The
/// attribute on each constant gives its category and display name.
/// </summary>
public static class RewiredActions
{
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Move Horizontal" )]
	public const int Move_Horizontal = 0;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Move Vertical" )]
	public const int Move_Vertical = 1;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Look Horizontal" )]
	public const int Look_Horizontal = 5;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Look Vertical" )]
	public const int Look_Vertical = 6;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Confirm" )]
	public const int Confirm = 2;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Cancel" )]
	public const int Cancel = 3;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Pause" )]
	public const int Pause = 12;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Use" )]
	public const int Use = 23;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Fire" )]
	public const int Fire = 4;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Jump" )]
	public const int Jump = 7;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Crouch" )]
	public const int Crouch = 8;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Zoom" )]
	public const int Zoom = 9;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Choose Spell" )]
	public const int Choose_Spell = 10;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Open Crafting" )]
	public const int Open_Crafting = 11;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Up" )]
	public const int Up = 13;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Down" )]
	public const int Down = 14;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Left" )]
	public const int Left = 15;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Right" )]
	public const int Right = 16;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Mouse Horizontal" )]
	public const int Mouse_Horizontal = 19;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Mouse Vertical" )]
	public const int Mouse_Vertical = 20;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Mouse Left Click" )]
	public const int Mouse_Left_Click = 21;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Mouse Left Release" )]
	public const int Mouse_Left_Release = 22;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Left Shoulder Button" )]
	public const int Left_Shoulder_Button = 24;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Right Shoulder Button" )]
	public const int Right_Shoulder_Button = 25;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Collect" )]
	public const int Collect = 26;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Fly Up" )]
	public const int Fly_Up = 27;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "Fly Down" )]
	public const int Fly_Down = 28;
	// Default
	[Rewired.Dev.ActionIdFieldInfo( categoryName = "Default", friendlyName = "MouseWheel" )]
	public const int MouseWheel = 29;
}
public enum QuadJetCameraState{
	ABOVE,
	BELOW,
	CENTER,
	LEFT,
	RIGHT,
	FRONT
}
namespace TMPro {
	public enum TMP_CharacterType	{ 
		Character, 
		Sprite
	}


	public enum TagUnits {
		Pixels,
		FontUnits,
		Percentage
	}
	
	
	/// <summary>
	/// The possible types of Overflow Mode.
	/// </summary>
	public enum TextOverflowModes {
		Overflow,
		Ellipsis,
		Masking,
		Truncate,
		ScrollRect,
		Page
	}
	
	
	public enum TextureMappingOptions 
	{
		Character,
		Line,
		Paragraph,
		MatchAspect
	}
	
	
	public enum MaskingTypes 
	{
		MaskOff,
		MaskHard,
		MaskSoft
	}
	
	
	public enum MaskingOffsetMode 
	{
		Percentage,
		Pixel
	}
	
	
	public enum Compute_DistanceTransform_EventTypes 
	{
		Processing,
		Completed
	}
	
	
	public enum TextRenderFlags 
	{
		Render,
		DontRender,
		GetPreferredSizes
	}
	
	/// <summary>
	/// Locates a span by start index and length, together with an int hash code.
	/// </summary>
	public struct TagAttribute
	{
		public int startIndex;
		public int length;
		public int hashCode;
	}
	
	/// <summary>
	/// Marked Serializable so Unity can store it in serialized fields. It holds per-vertex
	/// position, two UV sets, color, normal and tangent.
	/// </summary>
	[System.Serializable]
	public struct TMP_Vertex {
		public Vector3 position;
		public Vector2 uv;
		public Vector2 uv2;
		public Color32 color;
		public Vector3 normal;
		public Vector4 tangent;
	}
	
	
	/// <summary>
	/// characterCount is stored separately rather than derived from the first and last indices.
	/// </summary>
	public struct TMP_LinkInfo {
		public int hashCode;
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public int characterCount;
	}
	
	public struct TMP_PageInfo {
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public float ascender;
		public float baseLine;
		public float descender;
	}
	
	
	/// <summary>
	/// Structure to hold pre-computed data about individual sprites.
	/// </summary>
	public struct TMP_SpriteInfo {
		public int spriteIndex;
		public int characterIndex;
		public int vertexIndex;
	}
}

namespace ScionEngine 
{
	
	/// <summary>Specifies the type of control to perform via the camera.</summary>
	public enum CameraMode {
	  /// <summary>No control.</summary>
	  /// <remarks> Turns off the camera mode. The camera will not have any exposure/aperture/speed control effect.  </remarks>
	  Off,
	
	  /// <summary>Manual control.</summary>
	  Manual,
	
	  /// <summary>Automatic in shutter time.</summary>
	  /// <remarks> The script calculates the shutter time.  </remarks>
	  AutoPriority,
	
	  /// <summary>Automatic in aperture.</summary>
	  /// <remarks> The script calculates the aperture.  </remarks>
	  AperturePriority = 4,
	};
	
	/// <summary>
	/// The int base type is already the default; the explicit values 0 to 2 stay fixed if members
	/// are reordered.
	/// </summary>
	public enum ColorGradingCompatibility : int {
		Unity = 0,
		Chromatica = 1,
		Amplify = 2
	}
	
	public enum ColorGradingMode {
		Off,
		On,
		Blend
	}
	
	public enum DepthOfFieldQuality {
	  Normal,
	  High_DX11
	}
	
	public enum DepthFocusMode {
		ManualDistance = 0,
		ManualRange = 1,
		PointAverage = 2
	}
	
	public enum LensFlareBlurSamples {
		Off = 0,
		x4 = 1,
		x8 = 2
	}
	
	/// <summary>
	/// Values run from 4 to 8 and do not equal the counts in the names, so use the member, not its
	/// integer, when a sample count is needed.
	/// </summary>
	public enum LensFlareGhostSamples {
		x2 = 4,
		x3 = 5,
		x5 = 6,
		x7 = 7,
		x9 = 8
	}
	
	public enum TonemappingMode {
		Reinhard,
		LumaReinhard,
		Filmic,
		Photographic
	}
	
	/// <summary>
	/// Nothing here keeps focalLength, apertureDiameter and fNumber consistent with each other;
	/// whoever fills the struct must set them together.
	/// </summary>
	public struct CameraParameters {
		/// <summary>
		/// CameraMode jumps from AutoPriority (2) to AperturePriority (4), so the value 3 names no
		/// mode.
		/// </summary>
		public CameraMode	cameraMode;
	    
		public float		focalLength;
		public float		apertureDiameter;
		public float		fNumber;
		public float		ISO;
		public float		shutterSpeed;
		public Vector2		minMaxExposure;
	    
		public float		exposureCompensation;
		public float		fieldOfView;
		public float		adaptionSpeed;
	    
		public float		aspect;
		public float		nearPlane;
		public float		farPlane;
	}
	
	public struct ColorGradingParameters {
		public ColorGradingMode	colorGradingMode;
		public Texture2D		colorGradingTex1;
		public Texture2D		colorGradingTex2;
		public float			colorGradingBlendFactor;
	}
	
	public struct CommonPostProcess{
		public float grainIntensity;
		
		public float vignetteIntensity;
		public float vignetteScale;
		public Color vignetteColor;
		
		public bool chromaticAberration;
		public float chromaticAberrationDistortion;
		public float chromaticAberrationIntensity;
		
		public float whitePoint;
	}
	
	public struct DepthOfFieldParameters {
		public LayerMask		depthOfFieldMask;
		public bool				useMedianFilter;
		public DepthOfFieldQuality		quality;
		
		public DepthFocusMode	depthFocusMode;
		public float			maxCoCRadius;
		public Vector2			pointAveragePosition;
		public float			pointAverageRange;
		public bool				visualizePointFocus;
		
		public float			depthAdaptionSpeed;
		
		public float			focalDistance;
		public float			focalRange;
	}
	
	public struct GlareParameters {
		public float	intensity;
		public float	brightness;
		public float	distanceMultiplier;
		public float	bloomNormalizationTerm;
		public int		downsamples;
	}
	
	public struct LensDirtParameters {
		public float	bloomEffect;
		public float	bloomBrightness;
	    
		public float	lensFlareEffect;
		public float	lensFlareBrightness;
	}
	
	/// <summary>
	/// As a value type it is copied when passed, so updating a copy leaves the cached value
	/// unchanged.
	/// </summary>
	public struct PreCalcValues {
		public float tanHalfFoV;
	}
}
