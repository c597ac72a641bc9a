/*
 * Builds, for the current terrain biome, the lists of scatter sets and landmarks and then loads
 * their voxel data. LoadVoxelModels is the entry point: it replaces both lists, lets the biome's
 * helpers fill them with placement rules and resource folders, always appends seaweed, then turns
 * each byte file into a VoxelModel and each orientation into axis directions. Each landmark set
 * then picks one asset with UnityEngine.Random seeded from the terrain seed, so the same seed and
 * asset lists give the same picks. isLoaded is raised only at the end, and GetLandmark looks up
 * the finished sets by type. The side-quest save flag, which Awake can force in the editor, makes
 * several helpers skip their landmarks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScatterSets : MonoBehaviour 
{
	/// <summary>
	/// Read only by Awake and only in the editor; when true it writes the side-quest flag that the
	/// landmark helpers check later.
	/// </summary>
	public bool forceAsSideQuest = false;  // for testing purposes

	[HideInInspector]
	public List<LandmarkVoxelAssetSet> landmarks;
	[HideInInspector]
	public List<ScatterSet> 			scatterSets;
	[HideInInspector]
	public bool 						isLoaded = false;

	/// <summary>
	/// Returns at once in built players, so the flag can only be forced from the editor. It only
	/// ever writes true, so a false forceAsSideQuest leaves any stored value unchanged.
	/// </summary>
	void Awake()
	{
		if( ! Application.isEditor )
			return;

		if( forceAsSideQuest )
		{
			SaveLoad.instance.SetAsBool( "current_level_sidequest", true );
		}
	}


	public void LoadVoxelModels()	
	{		
		// New lists on every call, so calling again rebuilds everything instead of appending to
		// the earlier sets.
		scatterSets = new List<ScatterSet>();
		landmarks	= new List<LandmarkVoxelAssetSet>();

		// Level level scatter objects -----
		switch( TerrainManager.instance.biome )
		{
		// Most biomes pair a shared "Levels" helper, which adds the scatter sets, with a biome
		// helper that adds only landmarks. Vale and Peaks share the Florid scatter sets but differ
		// in landmarks. GASPING_BURROWS uses one helper for both, and a biome not listed here gets
		// only seaweed.
		case BiomeEnum.FLORID_VALE:
			FloridLevels();
			FloridVale();
			break;
		case BiomeEnum.FLORID_PEAKS:
			FloridLevels();
			FloridPeaks();
			break;
		case BiomeEnum.GOLDEN_FOREST:
			GoldenLevels();
			GoldenForest();
			break;
		case BiomeEnum.GOLDEN_WASTE:
			GoldenLevels();
			GoldenWaste();
			break;
		case BiomeEnum.MOTTLED_SWAMP:
			MottledSwamp();
			MottledLevels();
			break;
		case BiomeEnum.MOTTLED_SLAG:
			MottledLevels();
			MottledSlag();
			break;
		case BiomeEnum.SINKING_WOOD:
			SinkingWood();
			SinkingLevels();
			break;
		case BiomeEnum.SINKING_CLIFFS:
			SinkingLevels();
			SinkingCliffs();
			break;
		case BiomeEnum.GASPING_BURROWS:
			GaspingBurrows();
			break;
		}


		// Added after the switch, so every biome, listed or not, gets the seaweed set.
		AddSeaWeed();


		// Ease of use directions -----
		Direction dirXPos = new Direction( Direction.Axis.X, 1 );
		Direction dirXNeg = new Direction( Direction.Axis.X, -1 );
		Direction dirYPos = new Direction( Direction.Axis.Y, 1 );
		Direction dirYNeg = new Direction( Direction.Axis.Y, -1 );
		Direction dirZPos = new Direction( Direction.Axis.Z, 1 );
		Direction dirZNeg = new Direction( Direction.Axis.Z, -1 );


		// Parse all values -----
		foreach( ScatterSet scatterSet in scatterSets )
		{
			// invalid
			if( scatterSet.byteFiles.Count == 0 )
				continue;

			// load voxel values
			foreach( TextAsset file in scatterSet.byteFiles )
			{
				// Sets with no byte files were skipped just before and keep empty models and
				// directions. Models are appended in the same order as byteFiles.
				VoxelModel model = new VoxelModel();
				model.LoadVoxels( file );
				scatterSet.models.Add( model );
			}

			// parse orientations
			if( scatterSet.orientation == Orientation.ANY )
			{
				// ANY adds all six signed axes in the order +X, -X, +Y, -Y, +Z, -Z.
				scatterSet.directions.Add( dirXPos );
				scatterSet.directions.Add( dirXNeg );
				scatterSet.directions.Add( dirYPos );
				scatterSet.directions.Add( dirYNeg );
				scatterSet.directions.Add( dirZPos );
				scatterSet.directions.Add( dirZNeg );
			}

			else if( scatterSet.orientation == Orientation.BELOW )
				scatterSet.directions.Add( dirYNeg );

			else if( scatterSet.orientation == Orientation.ONTOP )
				scatterSet.directions.Add( dirYPos );

			else if( scatterSet.orientation == Orientation.SIDES )
			{
				// SIDES keeps the four horizontal axes and leaves out both Y directions. An
				// orientation that matches none of these branches adds no direction.
				scatterSet.directions.Add( dirXPos );
				scatterSet.directions.Add( dirXNeg );
				scatterSet.directions.Add( dirZPos );
				scatterSet.directions.Add( dirZNeg );
			}
		}


		// Find a landmark file set -----
		Random.seed = TerrainManager.instance.seed;

		// The seed is set just before this loop, so the picks repeat for a given terrain seed as
		// long as the landmark order and asset counts stay the same. The global UnityEngine.Random
		// state is left at this seeded point for any later caller.
		for( int i = 0; i < landmarks.Count; i++ )	
		{
			// The integer Random.Range excludes its upper bound. With 3 assets the index is 0, 1
			// or 2. A one-asset set always gets index 0.
			landmarks[i].asset 		= landmarks[i].assets[ Random.Range( 0 , landmarks[i].assets.Count ) ];
			landmarks[i].voxelModel = new VoxelModel();
			// Only the chosen asset gets a VoxelModel here.
			landmarks[i].voxelModel.LoadVoxels( landmarks[i].asset.data );
		}

		isLoaded = true;
	}


	/// <summary>
	/// Linear search that returns the first set of the given type. If two sets share a type, the
	/// later one is never returned. Returns null when the biome added none, for example SPIRIT_TREE
	/// in a side-quest Florid Vale level.
	/// </summary>
	public LandmarkVoxelAssetSet GetLandmark( VoxelLandmark type )
	{
		for( int i = 0; i < landmarks.Count; i++ )
		{
			if( landmarks[i].type == type )
				return landmarks[i];
		}

		return null;
	}

	/// <summary>
	/// Loads a TextAsset from a Resources path and leaves the lists untouched. If the asset is
	/// missing it logs an error and returns null, so callers must check the result.
	/// </summary>
	public VoxelModel LoadNewVoxelModel( string resourceName )
	{
		TextAsset asset = Resources.Load<TextAsset>( resourceName );
		if( asset == null )
		{
			Debug.LogError( "Missing voxel asset: " + resourceName );
			return null;
		}

		VoxelModel model = new VoxelModel();
		model.LoadVoxels( asset );

		return model;
	}

	/// <summary>
	/// Shared spirit-tree setup. With biomeFolder "golden_waste" it loads every asset in
	/// "voxels/golden_waste/spirit_trees/" and sets cut-out radius 50, depth 0.6–0.8 and width
	/// 0.2–0.8. Callers add any key points themselves and then add the set to landmarks.
	/// </summary>
	LandmarkVoxelAssetSet CreateSpiritTreeSet( string biomeFolder )
	{
		LandmarkVoxelAssetSet set = new LandmarkVoxelAssetSet();
		set.type = VoxelLandmark.SPIRIT_TREE;
		set.LoadAllInFolder( "voxels/" + biomeFolder + "/spirit_trees/" );
		set.cutOutRadius 	= 50;
		set.depthMinMax.Set( 0.6f, 0.8f );
		set.widthMinMax.Set( 0.2f, 0.8f );

		return set;
	}

	/// <summary>
	/// Scatter sets for both Florid biomes, all taken from florid_peaks folders. The height bands
	/// overlap: baubles 10–90, pines 100–230, bushes 10–200 and buildings 15–240, so bushes share
	/// ground with both tree bands.
	/// </summary>
	void FloridLevels()
	{
		ScatterSet lowlandBaubles 	= new ScatterSet();
		scatterSets.Add( lowlandBaubles );
		lowlandBaubles.biome 	= BiomeColor.ANY;
		lowlandBaubles.numInLevel 		= 4000;
		lowlandBaubles.heightRange.Set( 10, 90 );
		lowlandBaubles.foundOn.types 	= new Vox.mat[2];
		lowlandBaubles.foundOn.types[0] = Vox.mat.GRASS;
		lowlandBaubles.foundOn.types[1] = Vox.mat.DRY_GRASS;
		lowlandBaubles.replaceAll 		= true;
		lowlandBaubles.AddAllByteFilesInFolder( "voxels/florid_peaks/lowland/" );

		ScatterSet pineTrees 		= new ScatterSet();
		scatterSets.Add( pineTrees );
		pineTrees.biome 		= BiomeColor.ANY;
		pineTrees.numInLevel 			= 10000;
		pineTrees.heightRange.Set( 100, 230 );
		pineTrees.foundOn.types 		= new Vox.mat[3];
		pineTrees.foundOn.types[0] 		= Vox.mat.GRASS;
		pineTrees.foundOn.types[1] 		= Vox.mat.DRY_GRASS;
		pineTrees.foundOn.types[2] 		= Vox.mat.SNOW;
		pineTrees.replaceAll 			= true;
		pineTrees.AddAllByteFilesInFolder( "voxels/florid_peaks/pine/" );

		ScatterSet bushes 			= new ScatterSet();
		scatterSets.Add( bushes );
		bushes.biome 		= BiomeColor.ANY;
		bushes.numInLevel 				= 8000;
		bushes.heightRange.Set( 10, 200 );
		bushes.foundOn.types 			= new Vox.mat[3];
		bushes.foundOn.types[0] 		= Vox.mat.GRASS;
		bushes.foundOn.types[1] 		= Vox.mat.DRY_GRASS;
		bushes.foundOn.types[2] 		= Vox.mat.SNOW;
		bushes.replaceAll 				= false;
		bushes.AddAllByteFilesInFolder( "voxels/florid_peaks/bushes/" );

		ScatterSet buildingsFloridPeaks 	= new ScatterSet();
		scatterSets.Add( buildingsFloridPeaks );
		buildingsFloridPeaks.biome 		= BiomeColor.ANY;
		buildingsFloridPeaks.numInLevel 			= 30;
		buildingsFloridPeaks.heightRange.Set( 15, 240 );
		// Buildings accept seven ground materials, more than any other set in this helper,
		// including the desert and sand types that no Florid tree uses.
		buildingsFloridPeaks.foundOn.types 			= new Vox.mat[7];
		buildingsFloridPeaks.foundOn.types[0] 		= Vox.mat.GRASS;
		buildingsFloridPeaks.foundOn.types[1] 		= Vox.mat.DRY_GRASS;
		buildingsFloridPeaks.foundOn.types[2] 		= Vox.mat.DESERT_GRASS;
		buildingsFloridPeaks.foundOn.types[3] 		= Vox.mat.LIGHT_DESERT_GRASS;
		buildingsFloridPeaks.foundOn.types[4] 		= Vox.mat.SAND;
		buildingsFloridPeaks.foundOn.types[5] 		= Vox.mat.SANDY_GRASS;
		buildingsFloridPeaks.foundOn.types[6] 		= Vox.mat.SNOW;
		buildingsFloridPeaks.replaceAll  			= false;
		buildingsFloridPeaks.AddAllByteFilesInFolder( "voxels/buildings/florid_peaks" );
	}

	void FloridVale()
	{
		// In side-quest levels the vale gets no spirit tree, so GetLandmark(SPIRIT_TREE) returns
		// null there.
		if( SaveLoad.instance.GetAsBool( "current_level_sidequest" ) )
			return;

		LandmarkVoxelAssetSet set = CreateSpiritTreeSet( "florid_peaks" );

		// add to landmarks
		landmarks.Add( set );
	}

	/// <summary>
	/// Unlike FloridVale there is no side-quest check, so the spirit tree and the castle are added
	/// either way.
	/// </summary>
	void FloridPeaks()
	{
		// Landmark assets -----
		LandmarkVoxelAssetSet set = CreateSpiritTreeSet( "florid_peaks" );

		for( int i=0; i < set.assets.Count; i++ )
		{
			// The same three key points go on every spirit-tree asset in the folder, because
			// LoadVoxelModels may pick any of them.
			set.assets[i].keyPoints.Add( new radium.IntVec3( 0, 40, 6 ) );
			set.assets[i].keyPoints.Add( new radium.IntVec3( -21, 20, -20) );
			set.assets[i].keyPoints.Add( new radium.IntVec3( 26, 21, -20) );
		}

		landmarks.Add( set );

		//silken web castle
		LandmarkVoxelAsset questLandmarkAsset 		= new LandmarkVoxelAsset();
		questLandmarkAsset.SetByteFileResource( "voxels/temples/silken_web_castle" );
		questLandmarkAsset.keyPoints.Add( new radium.IntVec3( 0, 27, 0 ) );
	
		// A one-asset set, so the pick in LoadVoxelModels always lands on this castle.
		LandmarkVoxelAssetSet questLandmarkSet = new LandmarkVoxelAssetSet();
		questLandmarkSet.type					= VoxelLandmark.QUEST_LANDMARK;
		questLandmarkSet.assets.Add( questLandmarkAsset );
		questLandmarkSet.placeOnSurface 		= true;
		questLandmarkSet.cutOutRadius 			= 25;
		questLandmarkSet.depthMinMax.Set( 0.1f, 0.45f );
		questLandmarkSet.widthMinMax.Set( 0.15f, 0.85f );
		landmarks.Add( questLandmarkSet );
	}





	/// <summary>
	/// The two tree sets split by biome colour: inner forest only on GREEN, outer hills only on
	/// RED, each with its own materials. The bushes reuse the Florid bush models from
	/// voxels/florid_peaks/bushes/ but accept ten materials.
	/// </summary>
	void GoldenLevels()
	{
		ScatterSet 		innerForestTrees 	= new ScatterSet();
		scatterSets.Add( innerForestTrees );
		innerForestTrees.biome 				= BiomeColor.GREEN;
		innerForestTrees.numInLevel 			= 2500;
		innerForestTrees.heightRange.Set( 13, 200 );
		innerForestTrees.foundOn.types 			= new Vox.mat[4];
		innerForestTrees.foundOn.types[0] 		= Vox.mat.GRASS;
		innerForestTrees.foundOn.types[1] 		= Vox.mat.DRY_GRASS;
		innerForestTrees.foundOn.types[2] 		= Vox.mat.SAND;
		innerForestTrees.foundOn.types[3] 		= Vox.mat.SANDY_GRASS;
		innerForestTrees.replaceAll 			= true;
		innerForestTrees.AddAllByteFilesInFolder( "voxels/golden_waste/inner_forest/" );

		ScatterSet 		outerHillsTrees 	= new ScatterSet();
		scatterSets.Add( outerHillsTrees );
		outerHillsTrees.biome 				= BiomeColor.RED;
		outerHillsTrees.numInLevel 			= 5000;
		outerHillsTrees.heightRange.Set( 25, 220 );
		outerHillsTrees.foundOn.types 		= new Vox.mat[5];
		outerHillsTrees.foundOn.types[0] 	= Vox.mat.DESERT_GRASS;
		outerHillsTrees.foundOn.types[1] 	= Vox.mat.LIGHT_DESERT_GRASS;
		outerHillsTrees.foundOn.types[2] 	= Vox.mat.BASALT;
		outerHillsTrees.foundOn.types[3] 	= Vox.mat.SAND;
		outerHillsTrees.foundOn.types[4] 	= Vox.mat.SANDY_GRASS;
		outerHillsTrees.replaceAll 			= true;
		outerHillsTrees.AddAllByteFilesInFolder( "voxels/golden_waste/outer_hills/" );



		ScatterSet 		bushes 				= new ScatterSet();
		scatterSets.Add( bushes );
		bushes.biome 						= BiomeColor.ANY;
		bushes.numInLevel 					= 8000;
		bushes.heightRange.Set( 10, 200 );
		bushes.foundOn.types 				= new Vox.mat[10];
		bushes.foundOn.types[0] 			= Vox.mat.GRASS;
		bushes.foundOn.types[1] 			= Vox.mat.DRY_GRASS;
		bushes.foundOn.types[2] 			= Vox.mat.DESERT_GRASS;
		bushes.foundOn.types[3] 			= Vox.mat.LIGHT_DESERT_GRASS;
		bushes.foundOn.types[4] 			= Vox.mat.SAND;
		bushes.foundOn.types[5] 			= Vox.mat.SANDY_GRASS;
		bushes.foundOn.types[6] 			= Vox.mat.SANDSTONE;
		bushes.foundOn.types[7] 			= Vox.mat.PINK_STONE;
		bushes.foundOn.types[8] 			= Vox.mat.GRANITE;
		bushes.foundOn.types[9] 			= Vox.mat.BASALT;
		bushes.replaceAll 					= false;
		bushes.AddAllByteFilesInFolder( "voxels/florid_peaks/bushes/" );

		ScatterSet 		buildings = new ScatterSet();
		scatterSets.Add( buildings );
		buildings.biome 					= BiomeColor.ANY;
		buildings.numInLevel 				= 25;
		buildings.heightRange.Set( 14, 220 );
		buildings.foundOn.types 			= new Vox.mat[8];
		buildings.foundOn.types[0] 			= Vox.mat.GRASS;
		buildings.foundOn.types[1] 			= Vox.mat.DRY_GRASS;
		buildings.foundOn.types[2] 			= Vox.mat.DESERT_GRASS;
		buildings.foundOn.types[3] 			= Vox.mat.LIGHT_DESERT_GRASS;
		buildings.foundOn.types[4] 			= Vox.mat.SAND;
		buildings.foundOn.types[5] 			= Vox.mat.SANDY_GRASS;
		buildings.foundOn.types[6] 			= Vox.mat.SANDSTONE;
		buildings.foundOn.types[7] 			= Vox.mat.PINK_STONE;
		buildings.replaceAll 				= false;
		buildings.AddAllByteFilesInFolder( "voxels/buildings/golden_waste" );
	}

	void GoldenForest()
	{
		// In side-quest levels the forest gets no spirit tree landmark.
		if( SaveLoad.instance.GetAsBool( "current_level_sidequest" ) )
			return;

		LandmarkVoxelAssetSet set = CreateSpiritTreeSet( "golden_waste" );

		// add to landmarks
		landmarks.Add( set );
	}

	/// <summary>
	/// No side-quest check here. The key points match FloridPeaks except the second point's y,
	/// which is 28 instead of 20.
	/// </summary>
	void GoldenWaste()
	{
		// Landmark assets -----
		LandmarkVoxelAssetSet set = CreateSpiritTreeSet( "golden_waste" );

		for( int i=0; i < set.assets.Count; i++ )
		{
			set.assets[i].keyPoints.Add( new radium.IntVec3( 0, 40, 6 ) );
			set.assets[i].keyPoints.Add( new radium.IntVec3( -21, 28, -20) );
			set.assets[i].keyPoints.Add( new radium.IntVec3( 26, 21, -20) );
		}
			
		landmarks.Add( set );


		// type
		LandmarkVoxelAsset questLandmarkAsset 		= new LandmarkVoxelAsset();
		questLandmarkAsset.SetByteFileResource( "voxels/temples/horik_sarcophagus" );
		questLandmarkAsset.keyPoints.Add( new radium.IntVec3( -2, 25, -2 ) );
	
		// A one-asset quest set like the Florid castle, but with a larger cut-out radius (35) and
		// a shallower minimum depth (0.2).
		LandmarkVoxelAssetSet questLandmarkSet = new LandmarkVoxelAssetSet();
		questLandmarkSet.type					= VoxelLandmark.QUEST_LANDMARK;
		questLandmarkSet.assets.Add( questLandmarkAsset );
		questLandmarkSet.placeOnSurface 		= true;
		questLandmarkSet.cutOutRadius 			= 35;
		questLandmarkSet.depthMinMax.Set( 0.2f, 0.45f );
		questLandmarkSet.widthMinMax.Set( 0.15f, 0.85f );
		landmarks.Add( questLandmarkSet );
	}

	/// <summary>
	/// plateauTypes is one array shared by scatterPlants and bushes, so changing an element through
	/// either set's foundOn.types changes both.
	/// </summary>
	void MottledLevels()
	{
		Vox.mat[] plateauTypes = new Vox.mat[] 
			{ 
				Vox.mat.GRASS, 			
				Vox.mat.SANDY_GRASS, 	
				Vox.mat.DRY_GRASS, 
				Vox.mat.BASALT_TO_SANDGRASS, 
				Vox.mat.GRANITE_TO_SANDGRASS, 
				Vox.mat.DARK_GRANITE_TO_SANDGRASS,
				Vox.mat.SAND
			};

		ScatterSet scatterPlants 	= new ScatterSet();
		scatterSets.Add( scatterPlants );
		scatterPlants.biome 		= BiomeColor.ANY;
		scatterPlants.numInLevel 	= 6000;
		scatterPlants.heightRange.Set( 15, 240 );
		scatterPlants.foundOn.types = plateauTypes;
		scatterPlants.replaceAll = true;
		scatterPlants.AddAllByteFilesInFolder( "voxels/mottled_slag/plateau/" );

		ScatterSet scatterPlantsSwamp 	= new ScatterSet();
		scatterSets.Add( scatterPlantsSwamp );
		scatterPlantsSwamp.biome 		= BiomeColor.ANY;
		scatterPlantsSwamp.numInLevel 	= 3000;
		// Swamp plants sit low, at heights 2–25, on sand only.
		scatterPlantsSwamp.heightRange.Set( 2, 25 );
		scatterPlantsSwamp.foundOn.types 	= new Vox.mat[2];
		scatterPlantsSwamp.foundOn.types[0] = Vox.mat.SAND;
		scatterPlantsSwamp.foundOn.types[1] = Vox.mat.SANDY_GRASS;
		scatterPlantsSwamp.replaceAll 	= true;
		scatterPlantsSwamp.AddAllByteFilesInFolder( "voxels/mottled_slag/swamp/" );

		ScatterSet bushes 	= new ScatterSet();
		scatterSets.Add( bushes );
		bushes.biome 		= BiomeColor.ANY;
		bushes.numInLevel 	= 6000;
		bushes.heightRange.Set( 13, 200 );
		bushes.foundOn.types = plateauTypes;
		bushes.replaceAll 	= false;
		bushes.AddAllByteFilesInFolder( "voxels/mottled_slag/bushes/" );

		ScatterSet buildingsMottledPeaks 		= new ScatterSet();
		scatterSets.Add( buildingsMottledPeaks );
		buildingsMottledPeaks.biome 			= BiomeColor.ANY;
		buildingsMottledPeaks.numInLevel 		= 50;
		// Buildings here appear only on SAND at heights 3–9. This band lies inside the swamp
		// plants' range and overlaps the seaweed band of 0–8.
		buildingsMottledPeaks.heightRange.Set( 3, 9 );
		buildingsMottledPeaks.foundOn.types 	= new Vox.mat[1];
		buildingsMottledPeaks.foundOn.types[0] 	= Vox.mat.SAND;
		buildingsMottledPeaks.replaceAll  		= true;
		buildingsMottledPeaks.AddAllByteFilesInFolder( "voxels/buildings/mottled_slag" );
	}

	void MottledSwamp()
	{
		// In side-quest levels the swamp gets no spirit tree.
		if( SaveLoad.instance.GetAsBool( "current_level_sidequest" ) )
			return;

		LandmarkVoxelAssetSet set = CreateSpiritTreeSet( "mottled_swamp" );

		// add to landmarks
		landmarks.Add( set );
	}

	/// <summary>
	/// Builds its spirit-tree set by hand from one named file instead of calling
	/// CreateSpiritTreeSet. It sets placeOnSurface to false, uses offset (0, 120, 0) and has no
	/// side-quest check.
	/// </summary>
	void MottledSlag()
	{
		// Landmark assets -----
		LandmarkVoxelAsset set = new LandmarkVoxelAsset();

		set.SetByteFileResource( "voxels/mottled_slag/spirit_trees/mottled_slag_spirit_tree_02" );

		LandmarkVoxelAssetSet treeSet = new LandmarkVoxelAssetSet();
		treeSet.type 			= VoxelLandmark.SPIRIT_TREE;
		treeSet.assets.Add( set );
		treeSet.cutOutRadius 	= 10;
		treeSet.depthMinMax.Set( 0.6f, 0.75f );
		treeSet.widthMinMax.Set( 0.2f, 0.8f );
		treeSet.placeOnSurface = false;
		treeSet.offset.Set( 0, 120, 0 );
		// offset must be set before this loop, because the sums below are taken here.
		for( int i=0; i < treeSet.assets.Count; i++ )
		{
			treeSet.assets[i].keyPoints.Add( new radium.IntVec3( 0, 18, 0 ) );
			// The first key point is stored as given, while the other two include the offset: (0,
			// 11, 8) + (0, 120, 0) = (0, 131, 8).
			treeSet.assets[i].keyPoints.Add( new radium.IntVec3( 0, 11, 8 ) + treeSet.offset );
			treeSet.assets[i].keyPoints.Add( new radium.IntVec3(-8, 11, 0 ) + treeSet.offset );
		}
		landmarks.Add( treeSet );
	}

	/// <summary>
	/// Lowland A (RED_OR_BLUE) and lowland B (GREEN) share the 13–45 band and the same five
	/// materials, so biome colour alone decides which folder's trees appear. From 45 up, the
	/// high-altitude copse takes over.
	/// </summary>
	void SinkingLevels()
	{
		// copse of bluebell trees
		ScatterSet scatterTrees 	= new ScatterSet();
		scatterSets.Add( scatterTrees );
		scatterTrees.biome 			= BiomeColor.ANY;
		scatterTrees.numInLevel 	= 5000;
		scatterTrees.heightRange.Set( 45, 240 );
		scatterTrees.foundOn.types 		= new Vox.mat[5];
		scatterTrees.foundOn.types[0] 	= Vox.mat.GRASS;
		scatterTrees.foundOn.types[1] 	= Vox.mat.DRY_GRASS;
		scatterTrees.foundOn.types[2] 	= Vox.mat.DESERT_GRASS;
		scatterTrees.foundOn.types[3] 	= Vox.mat.LIGHT_DESERT_GRASS;
		scatterTrees.foundOn.types[4] 	= Vox.mat.SANDY_GRASS;
		scatterTrees.replaceAll 	= true;
		scatterTrees.AddAllByteFilesInFolder( "voxels/sinking_cliffs/high_altitude" );



		ScatterSet lowLandTreesA 	= new ScatterSet();
		scatterSets.Add( lowLandTreesA );
		lowLandTreesA.biome 		= BiomeColor.RED_OR_BLUE;
		lowLandTreesA.numInLevel 	= 4000;
		lowLandTreesA.heightRange.Set( 13, 45 );
		lowLandTreesA.foundOn.types 	= new Vox.mat[5];
		lowLandTreesA.foundOn.types[0] 	= Vox.mat.GRASS;
		lowLandTreesA.foundOn.types[1] 	= Vox.mat.DRY_GRASS;
		lowLandTreesA.foundOn.types[2] 	= Vox.mat.DESERT_GRASS;
		lowLandTreesA.foundOn.types[3] 	= Vox.mat.LIGHT_DESERT_GRASS;
		lowLandTreesA.foundOn.types[4] 	= Vox.mat.SANDY_GRASS;
		lowLandTreesA.replaceAll 	= true;
		lowLandTreesA.AddAllByteFilesInFolder( "voxels/sinking_cliffs/lowland_a/" );

		ScatterSet lowLandTreesB 	= new ScatterSet();
		scatterSets.Add( lowLandTreesB );
		lowLandTreesB.biome 		= BiomeColor.GREEN;
		lowLandTreesB.numInLevel 	= 4000;
		lowLandTreesB.heightRange.Set( 13, 45 );
		lowLandTreesB.foundOn.types 	= new Vox.mat[5];
		lowLandTreesB.foundOn.types[0] 	= Vox.mat.GRASS;
		lowLandTreesB.foundOn.types[1] 	= Vox.mat.DRY_GRASS;
		lowLandTreesB.foundOn.types[2] 	= Vox.mat.DESERT_GRASS;
		lowLandTreesB.foundOn.types[3] 	= Vox.mat.LIGHT_DESERT_GRASS;
		lowLandTreesB.foundOn.types[4] 	= Vox.mat.SANDY_GRASS;
		lowLandTreesB.replaceAll 	= true;
		lowLandTreesB.AddAllByteFilesInFolder( "voxels/sinking_cliffs/lowland_b/" );

		ScatterSet bushes 			= new ScatterSet();
		scatterSets.Add( bushes );
		bushes.biome 				= BiomeColor.ANY;
		bushes.numInLevel 	= 6000;
		bushes.heightRange.Set( 13, 240 );
		bushes.foundOn.types 		= new Vox.mat[6];
		bushes.foundOn.types[0] 	= Vox.mat.GRASS;
		bushes.foundOn.types[1] 	= Vox.mat.DRY_GRASS;
		bushes.foundOn.types[2] 	= Vox.mat.DESERT_GRASS;
		bushes.foundOn.types[3] 	= Vox.mat.LIGHT_DESERT_GRASS;
		bushes.foundOn.types[4] 	= Vox.mat.SAND;
		bushes.foundOn.types[5] 	= Vox.mat.SANDY_GRASS;
		bushes.replaceAll 			= false;
		bushes.AddAllByteFilesInFolder( "voxels/sinking_cliffs/bushes/" );

		ScatterSet buildingsSinkingCliffs 		= new ScatterSet();
		scatterSets.Add( buildingsSinkingCliffs );
		buildingsSinkingCliffs.biome 			= BiomeColor.ANY;
		buildingsSinkingCliffs.numInLevel 		= 50;
		buildingsSinkingCliffs.heightRange.Set( 20, 220 );
		buildingsSinkingCliffs.foundOn.types 	= new Vox.mat[6];
		buildingsSinkingCliffs.foundOn.types[0] = Vox.mat.GRASS;
		buildingsSinkingCliffs.foundOn.types[1] = Vox.mat.DRY_GRASS;
		buildingsSinkingCliffs.foundOn.types[2] = Vox.mat.DESERT_GRASS;
		buildingsSinkingCliffs.foundOn.types[3] = Vox.mat.LIGHT_DESERT_GRASS;
		buildingsSinkingCliffs.foundOn.types[4] = Vox.mat.SAND;
		buildingsSinkingCliffs.foundOn.types[5] = Vox.mat.SANDY_GRASS;
		buildingsSinkingCliffs.replaceAll  		= false;
		buildingsSinkingCliffs.AddAllByteFilesInFolder( "voxels/buildings/sinking_cliffs" );
	}

	void SinkingWood()
	{
		// In side-quest levels the wood gets no spirit tree.
		if( SaveLoad.instance.GetAsBool( "current_level_sidequest" ) )
			return;

		LandmarkVoxelAssetSet set = CreateSpiritTreeSet( "sinking_cliffs" );

		// add to landmarks
		landmarks.Add( set );
	}

	void SinkingCliffs()
	{
		// This early return also drops the abbey, so a side-quest Sinking Cliffs level has no
		// landmarks at all.
		if( SaveLoad.instance.GetAsBool( "current_level_sidequest" ) )
			return;

		LandmarkVoxelAssetSet set = CreateSpiritTreeSet( "sinking_cliffs" );

		// add to landmarks
		landmarks.Add( set );

		//abbey
		LandmarkVoxelAsset questLandmarkAsset 		= new LandmarkVoxelAsset();
		questLandmarkAsset.SetByteFileResource( "voxels/temples/pazuzus_abbey" );
		questLandmarkAsset.keyPoints.Add( new radium.IntVec3( 0, 53, 0 ) );
	
		LandmarkVoxelAssetSet questLandmarkSet = new LandmarkVoxelAssetSet();
		questLandmarkSet.type					= VoxelLandmark.QUEST_LANDMARK;
		questLandmarkSet.assets.Add( questLandmarkAsset );
		questLandmarkSet.placeOnSurface 		= true;
		questLandmarkSet.cutOutRadius 			= 25;
		questLandmarkSet.depthMinMax.Set( 0.2f, 0.45f );
		questLandmarkSet.widthMinMax.Set( 0.15f, 0.85f );
		landmarks.Add( questLandmarkSet );
	}

	/// <summary>
	/// The only biome with no spirit tree. It adds one BOSS_SPAWN landmark plus all of its own
	/// scatter sets, and it does not set placeOnSurface.
	/// </summary>
	void GaspingBurrows()
	{
		// Landmark assets -----
		LandmarkVoxelAsset questLandmarkAsset 		= new LandmarkVoxelAsset();
		questLandmarkAsset.SetByteFileResource( "voxels/gasping_burrows/prime_torment_castle" );
		questLandmarkAsset.keyPoints.Add( new radium.IntVec3( -4, 241, 2 ) );
	

		LandmarkVoxelAssetSet skullQuestLandmarkSet = new LandmarkVoxelAssetSet();
		skullQuestLandmarkSet.type					= VoxelLandmark.BOSS_SPAWN;
		skullQuestLandmarkSet.assets.Add( questLandmarkAsset );
		// Unlike MottledSlag, the offset set here is not added into the asset's key point.
		skullQuestLandmarkSet.cutOutRadius 			= 0;
		skullQuestLandmarkSet.offset 				= new radium.IntVec3( 0, 200, 0 );
		skullQuestLandmarkSet.depthMinMax.Set( 0.2f, 0.3f );
		skullQuestLandmarkSet.widthMinMax.Set( 0.35f, 0.55f );
		landmarks.Add( skullQuestLandmarkSet );



		// Large Trees ---- 
		ScatterSet			largeTrees 	= new ScatterSet();
		scatterSets.Add( largeTrees );
		largeTrees.biome 				= BiomeColor.ANY;
		largeTrees.numInLevel 			= 6000;
		// Most sets in this biome grow only on GREY_GRASS. Only desertTrees uses SAND and
		// SANDSTONE.
		largeTrees.heightRange.Set( 80, 150 );
		largeTrees.foundOn.types 		= new Vox.mat[1];
		largeTrees.foundOn.types[0]   	=  Vox.mat.GREY_GRASS;
		largeTrees.replaceAll 			= true;
		largeTrees.AddAllByteFilesInFolder( "voxels/gasping_burrows/high_altitude" );


		ScatterSet 			lowLandTrees 	= new ScatterSet();
		scatterSets.Add( lowLandTrees );
		// Lowland trees are limited to GREEN or BLUE areas, while the large and desert trees
		// accept any colour.
		lowLandTrees.biome 				= BiomeColor.GREEN_OR_BLUE;
		lowLandTrees.numInLevel 	= 4000;
		lowLandTrees.heightRange.Set( 20, 60 );
		lowLandTrees.foundOn.types 		= new Vox.mat[1];
		lowLandTrees.foundOn.types[0] 	=  Vox.mat.GREY_GRASS;
		lowLandTrees.replaceAll 	= true;
		lowLandTrees.AddAllByteFilesInFolder( "voxels/gasping_burrows/grassland" );

		ScatterSet 			desertTrees 	= new ScatterSet();
		scatterSets.Add( desertTrees );
		desertTrees.biome 				= BiomeColor.ANY;
		desertTrees.numInLevel 			= 4000;
		desertTrees.heightRange.Set( 13, 45 );
		desertTrees.foundOn.types 		= new Vox.mat[2];
		desertTrees.foundOn.types[0] 	= Vox.mat.SAND;
		desertTrees.foundOn.types[1] 	= Vox.mat.SANDSTONE;
		desertTrees.replaceAll 			= true;
		desertTrees.AddAllByteFilesInFolder( "voxels/gasping_burrows/desert" );

		ScatterSet 			bushes 		= new ScatterSet();
		scatterSets.Add( bushes );
		bushes.biome 					= BiomeColor.ANY;
		bushes.numInLevel 				= 6000;
		bushes.heightRange.Set( 10, 200 );
		bushes.foundOn.types 			= new Vox.mat[1];
		bushes.foundOn.types[0] 		= Vox.mat.GREY_GRASS;
		bushes.replaceAll 				= false;
		bushes.AddAllByteFilesInFolder( "voxels/gasping_burrows/bushes/" );


		ScatterSet 		buildingsGasping 		= new ScatterSet();
		scatterSets.Add( buildingsGasping );
		buildingsGasping.biome 					= BiomeColor.ANY;
		buildingsGasping.numInLevel 			= 50;
		buildingsGasping.heightRange.Set( 14, 150 );
		buildingsGasping.foundOn.types 	  = new Vox.mat[1];
		buildingsGasping.foundOn.types[0] = Vox.mat.GREY_GRASS;
		buildingsGasping.replaceAll  			= false;
		buildingsGasping.AddAllByteFilesInFolder( "voxels/buildings/gasping_burrows" );
	}


	/// <summary>
	/// Sand at heights 0–8 in every biome. In Mottled biomes this band overlaps the sand-only
	/// buildings at 3–9 and the swamp plants at 2–25.
	/// </summary>
	void AddSeaWeed()
	{
		ScatterSet 			seaWeed 	= new ScatterSet();
		scatterSets.Add( seaWeed );
		seaWeed.biome 				= BiomeColor.ANY;
		seaWeed.numInLevel 			= 8000;
		seaWeed.heightRange.Set( 0, 8 );
		seaWeed.foundOn.types 		= new Vox.mat[1];
		seaWeed.foundOn.types[0] 	= Vox.mat.SAND;
		seaWeed.replaceAll 			= false;
		seaWeed.AddAllByteFilesInFolder( "voxels/seaweed/" );
	}


}
