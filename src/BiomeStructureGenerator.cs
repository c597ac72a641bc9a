/*
 * Builds large structures (slag caves, sinking cliffs, volcano branches and scattered caves) as
 * skeletons of straight line segments, then marks the voxels along them as structure origins in
 * loaded terrain chunks. Each public structure method creates trunk segments and warps them with
 * midpoint displacement; most also sprout branch segments from segment start points. The result is
 * appended to the shared segments list, and RasterizeSegmentsIntoChunks walks it into per-chunk
 * origin lists. Every random choice comes from one seeded System.Random, so the same seed and call
 * order give the same layout. A separate static routine precomputes spherical voxel stamps.
 */
using System.Collections.Generic;
using System;
using radium;
using UnityEngine;


public class BiomeStructureGenerator
{
    /// <summary>
    /// Every structure method appends its final segments here and then rasterizes the whole list;
    /// nothing shown clears it, so a later call also walks segments left by earlier calls.
    /// </summary>
    List<StructureSegment> segments; //Useful for whole-biome structure gen
    /// <summary>
    /// Scratch list reused by SplitAndOffsetSegments to collect the halves of one pass before they
    /// replace the input list.
    /// </summary>
    List<StructureSegment> splitSegments; //Useful for whole-biome structure gen
    /// <summary>
    /// Scratch buffer refilled for each segment during rasterization; 200 is only its starting
    /// capacity.
    /// </summary>
    List<IntVec3> wsStructureBlocks; // Whole-biome-structure
    /// <summary>
    /// Single source for every random draw here, so results depend on both the seed and the order
    /// of calls.
    /// </summary>
    System.Random randomizer;
    TerrainManager terrain;
    
    public BiomeStructureGenerator( int inSeed , TerrainManager inTerrain )
    {
        terrain = inTerrain;
        randomizer = new System.Random(inSeed);
        wsStructureBlocks = new List<IntVec3>(200);
        segments = new List<StructureSegment>();
        splitSegments = new List<StructureSegment>();
    }

    public void CreateSlagCaves(IntVec3 originBlock)
    {
        // Trunk length in world units; it also sets the first warp offset, 80 * 0.2 = 16.
        float lengthBase = 80f;
        Vector3 ws_origin = terrain.WorldVoxelToWorldSpace( originBlock );
        List<StructureSegment> warpSegments = new List<StructureSegment>();
        // Next excludes its upper bound, so 3 to 5 trunks, all starting at the same origin.
        int numBranches = randomizer.Next(3,6);

        //Create initial line segments in some direction
        for(int i = 0; i < numBranches; i++)
        {
            // A dot of two unit vectors is at most 1, so the 1.5 bound adds nothing; trunks stay
            // within about 60 degrees of straight up.
            Vector3 randomDir = GetRandomDirectionInRange(Vector3.up, 0.5f, 1.5f);
            Vector3 ws_end = ws_origin + randomDir * lengthBase ;
            StructureSegment seg = new StructureSegment( ws_origin, ws_end );
            warpSegments.Add( seg );
        }

        // One pass turns each trunk into two halves joined at a midpoint pushed 16 units sideways,
        // with that midpoint kept at y 20 or above.
        SplitAndOffsetSegments(warpSegments, 1, lengthBase * 0.2f , 20f );

        //Create branches from these initial line segments
        int branchChance = 100;
        float branchMinDot = 0.3f;
        float branchMaxDot = 1.5f;
        int lengthMin = 1;
        int lengthMax = 3;
        int branchNumberMin = 10;
        int branchNumberMax = 20;

        // Arguments bind by position to CreateBranches' minBranches, maxBranches, minLength and
        // maxLength, so each segment gets Next(1,3), 1 or 2 branches, each 10 to 19 long.
        List<StructureSegment> branchSegments = CreateBranches(warpSegments, branchChance, branchMinDot, branchMaxDot, Vector3.up, lengthMin, lengthMax, branchNumberMin, branchNumberMax);

        // Branches grow from segment starts, which after the split are the origin and each
        // displaced midpoint.
        segments.AddRange( warpSegments );
        segments.AddRange( branchSegments );

        // skipN of 5 is passed through to the terrain's walk between segment ends.
        RasterizeSegmentsIntoChunks( 5 );
    }

    public void GrowSinkingCliffs()
    {
        // Trunk heights run 100 to 189, since Next excludes the upper bound.
        int numTrunkMinHeight = 100;
        int numTrunkMaxHeight = 190;
        List<StructureSegment> warpSegments = new List<StructureSegment>();
        int numTrunks = randomizer.Next(5,10);
        // Keeps trunk bases 128 voxels in from the x and z edges; the extents must be at least
        // 256, or Next throws because its lower bound would exceed the upper.
        int taper = 128;

        //Create initial line segments in some direction
        for(int i = 0; i < numTrunks; i++)
        {
            int randX = randomizer.Next( taper , terrain.worldExtents.x - taper);
            int randZ = randomizer.Next( taper , terrain.worldExtents.z - taper);

            // A dot with up between 0.9 and 1 keeps trunks within about 26 degrees of vertical.
            Vector3 dir = GetRandomDirectionInRange(Vector3.up, 0.9f, 1.1f);
            Vector3 ws = terrain.WorldVoxelToWorldSpace(new IntVec3( randX , 0 , randZ) );
            float length = randomizer.Next(numTrunkMinHeight, numTrunkMaxHeight);
            Vector3 trunkStart = ws;
            Vector3 trunkEnd = ws + dir * length ;

            StructureSegment seg = new StructureSegment( trunkStart, trunkEnd );
            warpSegments.Add( seg );
        }

        // First pass: each trunk becomes 2 segments with a 40-unit sideways kink, midpoint floored
        // at y 5.
        SplitAndOffsetSegments(warpSegments, 1, 40f, 5f );

        //Create branches from these initial line segments
        int branchChance = 100;
        float branchMinDot = 0.3f;
        float branchMaxDot = 1.5f;
        int lengthMin = 1;
        int lengthMax = 2;
        int branchNumberMin = 10;
        int branchNumberMax = 50;

        // By parameter position each segment gets Next(1,2), exactly 1 branch, 10 to 49 long,
        // grown from its start point.
        List<StructureSegment> branchSegments = CreateBranches(warpSegments, branchChance, branchMinDot, branchMaxDot, Vector3.up, lengthMin, lengthMax, branchNumberMin, branchNumberMax);

        // Runs after branching, so branches keep the once-split attachment points while the trunks
        // split again into 4 segments each with a 20-unit kink.
        SplitAndOffsetSegments(warpSegments, 1, 20f, 5f );

        // Two passes with offsets of 25 then 12.5 turn each branch into 4 segments.
        SplitAndOffsetSegments(branchSegments, 2, 25f, 5f );

        segments.AddRange( warpSegments );
        segments.AddRange( branchSegments );

        RasterizeSegmentsIntoChunks( 5 );
    }

    public void GrowBranchesOnVolcano( IntVec3 center )
    {
        int minElevWS = 125;
        int maxElevWS = 180;
        float volcanoSpacing = 45f;
        List<StructureSegment> branches = new List<StructureSegment>(15);

        // 10 to 14 branches, each starting at voxel height 125 to 179.
        int numBranches = randomizer.Next(10,15);

        for(int n = 0; n < numBranches; n++)
        {
            // A dot with up between -1 and -0.7 points each branch downward, within about 45
            // degrees of straight down.
            Vector3 dir = GetRandomDirectionInRange(Vector3.up, -1.0f, -0.7f);
            int height = randomizer.Next( minElevWS , maxElevWS );
            // Only y is replaced, so every branch starts on the vertical line through the given
            // center's x and z.
            center.y = height;
            Vector3 ws_start = terrain.WorldVoxelToWorldSpace( center );

            float length = 300.0f;
            Vector3 ws_end = ws_start + dir * length ;

            StructureSegment branchSeg = new StructureSegment( ws_start, ws_end );
            branches.Add( branchSeg );
        }

        // Three passes with offsets 45, 22.5 and 11.25 give 8 segments per branch; minY 0 only
        // keeps displaced midpoints at y 0 or above.
        SplitAndOffsetSegments(branches, 3, volcanoSpacing, 0f );

        segments.AddRange( branches );
        RasterizeSegmentsIntoChunks(5);
    }

    public void CreateRandomCaves()
    {
        // vary layout of cave paths
        float caveSpreadRadius = 60;
        // 90 to 119 cave starts, each 64 voxels in from the x and z edges, so the extents must be
        // at least 128.
        int numTunnelStarts = randomizer.Next( 90 , 120 );
        int taper = 64;
        int minDist = 80;
        int maxDist = 220;

        List<StructureSegment> warpSegments = new List<StructureSegment>();
        // generate n random ground points and a tunnel segment rising from each
        for(int n = 0; n < numTunnelStarts; n++)
        {
            int randX = randomizer.Next( taper , terrain.worldExtents.x - taper );
            int randZ = randomizer.Next( taper , terrain.worldExtents.z - taper );

            // A dot of 0.8 to 1 keeps tunnels within about 37 degrees of vertical; lengths run 80
            // to 219.
            Vector3 randomDir = GetRandomDirectionInRange(Vector3.up, 0.8f, 1.5f);
            Vector3 ws_origin = terrain.WorldVoxelToWorldSpace( new IntVec3( randX, 0, randZ ) ) ;
            float randDist = randomizer.Next( minDist , maxDist );
            Vector3 ws_end = ws_origin + randomDir * randDist ;
            StructureSegment seg = new StructureSegment( ws_origin, ws_end );
            warpSegments.Add( seg );
        }

        // Offset is 0.8 * 60 = 48.
        SplitAndOffsetSegments(warpSegments, 1, caveSpreadRadius * 0.8f, 20f );

        // Branches give the caves a more natural look
        int branchChance = 100;
        float branchMinDot = 0.3f;
        float branchMaxDot = 1.5f;
        int lengthMin = 1;
        int lengthMax = 2;
        int branchNumberMin = 10;
        int branchNumberMax = 50;

        // One branch per once-split segment, 10 to 49 long, grown from that segment's start.
        List<StructureSegment> branchSegments = CreateBranches(warpSegments, branchChance, branchMinDot, branchMaxDot, Vector3.up, lengthMin, lengthMax, branchNumberMin, branchNumberMax);

        // Offsets restart at 48 for this call (48, 24, 12), so each cave start ends as 2 * 8 = 16
        // segments.
        SplitAndOffsetSegments(warpSegments, 3, caveSpreadRadius * 0.8f, 20f );

        // Offsets 35, 17.5 and 8.75 split each branch into 8 segments.
        SplitAndOffsetSegments(branchSegments, 3, 35f, 20f );

        segments.AddRange( warpSegments );
        segments.AddRange( branchSegments );

        RasterizeSegmentsIntoChunks( 8 );
    }

    /// <summary>
    /// For each trunk, rolls Next(0,100) and skips the trunk if the roll exceeds chance; otherwise
    /// adds Next(minBranches, maxBranches) new segments from the trunk's start point, each pointing
    /// in a direction accepted by GetRandomDirectionInRange and with integer length drawn from
    /// [minLength, maxLength). Trunks are left unchanged. Equal bounds give exactly that count, and
    /// a minimum above its maximum makes Next throw.
    /// </summary>
    List<StructureSegment> CreateBranches( List<StructureSegment> trunks , int chance , float minDot , float maxDot , Vector3 direction, int minBranches , int maxBranches , int minLength , int maxLength)
    {
        List<StructureSegment> branches = new List<StructureSegment>();
        for(int i = 0; i < trunks.Count ; i ++)
        {
            int maybe= randomizer.Next(0,100);
            if(maybe > chance )
            {
                continue;
            }

            int numBranches = randomizer.Next(minBranches, maxBranches);
            for(int b = 0; b < numBranches ; b ++)
            {
                Vector3 dir = GetRandomDirectionInRange( direction, minDot , maxDot);
                float length = randomizer.Next(minLength, maxLength);
                Vector3 bEnd = trunks[i].start + dir * length;
                StructureSegment branch = new StructureSegment(trunks[i].start, bEnd);
                branches.Add( branch );
            }
        }
        return branches;
     }

    // Uses mid-point subdivision with random perpendicular offsets to displace all segments and create interesting warped look
    void SplitAndOffsetSegments( List<StructureSegment> warpSegments , int numSplits , float startOffset , float minY )
    {
        Vector3 rndPerp;
        Vector3 dir;
        StructureSegment seg;
        float offset;

        // Each pass replaces every segment with two, so n segments become n * 2^numSplits, and the
        // list passed in is rewritten in place, which is how callers get the result.
        for(int iter = 0; iter < numSplits; iter ++)
        {
            //rebuild vertices
            splitSegments.Clear();
            for(int i = 0; i < warpSegments.Count; i ++)
            {
                seg = warpSegments[i];
                // Offset halves with each pass and restarts on every call: startOffset 40 gives
                // 40, then 20, then 10.
                offset = startOffset / Mathf.Pow( 2 , iter );

                dir = (seg.end - seg.start).normalized;
                // Projecting a random direction onto the plane normal to the segment removes its
                // along-segment part, so the kink is sideways; after normalizing, its length is
                // exactly offset.
                rndPerp = Vector3.ProjectOnPlane(GetRandomDirection(), dir );
                rndPerp = rndPerp.normalized * offset;
                rndPerp +=  (seg.end + seg.start) * 0.5f ;
                // The floor applies only to the new midpoint, after displacement; segment ends
                // never move.
                rndPerp.y = Mathf.Max( minY , rndPerp.y );

                StructureSegment segA = new StructureSegment( seg.start , rndPerp );
                StructureSegment segB = new StructureSegment( rndPerp , seg.end );
                splitSegments.Add( segA );
                splitSegments.Add( segB );
            }

            // The input is cleared and refilled from splitSegments, because splitSegments is
            // cleared again on the next pass.
            warpSegments.Clear();
            warpSegments.AddRange( splitSegments );
        }
    }

    Vector3 GetRandomDirection()
    {
        // Each component is drawn from [-1, 1) and the vector is scaled to unit length; this
        // samples a cube, so directions toward its corners come up more often than directions
        // toward its faces.
        Vector3 dir = new Vector3(GetRandomNegOneToOne(), GetRandomNegOneToOne(),GetRandomNegOneToOne());
        dir.Normalize();
        return dir;
    }

    Vector3 GetRandomDirectionInRange( Vector3 dir , float minDot , float maxDot)
    {
        // Draws until the dot with dir falls in [minDot, maxDot]. For a unit dir the dot stays
        // within [-1, 1], so a range outside that never returns, and a narrow range needs more
        // draws.
        while(true)
        {
            Vector3 rndDir = GetRandomDirection();
            float dot = Vector3.Dot( dir , rndDir );
            if( dot >= minDot && dot <= maxDot )
                return rndDir;
        }
    }

    float GetRandomNegOneToOne()
    {
        // NextDouble is in [0, 1); scaling by 2 and subtracting 1 gives [-1, 1).
        return (float)randomizer.NextDouble() * 2.0f - 1.0f;
    }

    // Uses the list of segments to rasterize each into chunks. Currently does this at some every-nth equally spaced.
    void RasterizeSegmentsIntoChunks( int skipN )
    {

        // For each segment, the terrain fills the scratch list with world voxels between its ends.
        for(int s = 0; s < segments.Count; s++)
        {
            Vector3 a = segments[s].start;
            Vector3 b = segments[s].end;
            wsStructureBlocks.Clear();
            terrain.GetBlocksFromAToB( a, b , skipN , wsStructureBlocks );

            for(int v = 0; v < wsStructureBlocks.Count; v ++)
            {
                IntVec3 homeCoord = terrain.WorldVoxelToChunkCoord( wsStructureBlocks[v] );
                TerrainChunk hc;
                // Voxels that fall in chunks absent from allChunks are dropped.
                if( terrain.data.allChunks.TryGetValue( homeCoord , out hc) == false )
                {
                    continue;
                }
                // map ws_voxel to chunk-local space
                IntVec3 blockSpace = wsStructureBlocks[v] - hc.wsOffset;

                // add to all voxel structure locs - ensure it's in the bounds of that chunk first
                if( hc.voxels.IsPosInBounds(blockSpace) == true)
                    hc.voxelStructureOrigins.Add(blockSpace );
            }
        }
    }

    // ------------- OLD CODE FOR CAVE GENERATION
    public static VoxelStamp[] GenerateCaveStamps()
    {
        // list of voxel stamps with increasing radii
        // since this routine is *very* slow it cannot be accomplished in real-time

        VoxelStamp[] stamps = new VoxelStamp[25];
        // Reused for every radius and cleared at the top of each pass.
        List<CaveStampVoxel> svox = new List<CaveStampVoxel>();

        for( int n = 0; n < stamps.Length ; n ++ )
        {
            svox.Clear();

            // Stamp n has radius n + 1, so the array covers radii 1 to 25.
            int radius = n+1;
            float dist = 0;

            IntVec3 center = new IntVec3();
            // Scans the cube from -r to r on each axis and keeps offsets whose Euclidean length is
            // at most r. Radius 1 keeps the center and its 6 face neighbours, 7 voxels, while edge
            // neighbours at about 1.41 fall outside; radius 25 scans 51^3 = 132,651 offsets.
            for( center.x = -radius; center.x <= radius; center.x ++ )
            {
                for( center.y = -radius; center.y <= radius; center.y ++ )
                {
                    for( center.z = -radius; center.z <= radius; center.z ++ )
                    {
                        dist = center.AsVector3().magnitude;
                        if( dist <= radius )
                        {
                            CaveStampVoxel sv = new CaveStampVoxel( );
                            sv.distToOrigin = dist;
                            sv.pos = center;
                            svox.Add(sv);
                        }
                    }
                }
            }
            stamps[n] = new VoxelStamp(svox);
        }

        return stamps;
    }
}
