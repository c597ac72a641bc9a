/*
 * Grows vines down and across voxel terrain and draws them. A coroutine takes terrain chunks from
 * a shared queue and scans random columns for solid voxels of two material codes that have empty
 * space beneath. For each such spot it resets one reused Vine, grows a path of directions through
 * empty cells that touch solid ones, and then stitches one prebuilt segment mesh per step into a
 * combined VineMesh. Combined meshes are uploaded when a chunk finishes or a mesh fills, and every
 * frame all of them are drawn with one material. Start must build the lookup tables before the
 * coroutine runs, because growing and meshing both index them by direction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the path of the vine being built: a start voxel and the direction taken at each step. One
/// instance is reused through Reset for every vine.
/// </summary>
public class Vine
{
    public Vine()
    {
        // Capacity MAXSEGS matches the most steps GrowVine can add, since its loop stops at
        // MAXSEGS.
        this.steps = new List<VineDirection>(MAXSEGS);
    }
    
    /// <summary>
    /// Target length chosen by Reset; GrowVine may add one step more than this, because its loop
    /// breaks only once the step index exceeds it.
    /// </summary>
    public int vineLen;
    public static int MAXSEGS = 20;
    public radium.IntVec3 start;
    public List<VineDirection> steps;
    
    public void Reset(radium.IntVec3 s)
    {
        this.start = s;
        // The integer Range excludes its maximum, so with MAXSEGS at 20 the lengths run from 3 to
        // 19.
        this.vineLen = UnityEngine.Random.Range(3, MAXSEGS);
        // Clearing keeps the list's storage, so the single Vine is reused without allocating.
        this.steps.Clear();
    }
}

/// <summary>
/// One entry of the transition table: the mesh to place when a vine that last moved in the key
/// direction moves next in direction next. The mesh is null for a step straight back.
/// </summary>
public class VineTransition
{
    public VineTransition(VineDirection dir, Mesh m) { this.next = dir; this.mesh = m; }
    public VineDirection next;
    public Mesh mesh;
}

/// <summary>
/// Gathers segment geometry in parallel lists and copies it into one Unity Mesh on upload. The
/// lists are never cleared, so each upload sends everything added so far.
/// </summary>
class VineMesh
{
    public VineMesh()
    {
        this.mesh = new Mesh();
        this.tempVertices = new List<Vector3>(65000);
        this.tempNormals = new List<Vector3>(65000);
        this.tempTriangles = new List<int>(65000);
        this.tempColors = new List<Color32>(65000);
        this.tempUVs = new List<Vector2>(65000);
        // Counts the vertices this mesh already holds; AddSegment adds it to each incoming
        // segment's triangle indices.
        this.triOffset = 0;
    }
    
    
    public void UploadMesh()
    {
        // Vertices are set before triangles, so every index in the new triangle array already
        // refers to an existing vertex; the lists only grow, so older triangles stay valid.
        this.mesh.vertices = this.tempVertices.ToArray();
        this.mesh.uv = this.tempUVs.ToArray();
        this.mesh.colors32 = this.tempColors.ToArray();
        this.mesh.normals = this.tempNormals.ToArray();
        this.mesh.triangles = this.tempTriangles.ToArray();
        // Passing false leaves the mesh readable from scripts.
        this.mesh.UploadMeshData(false);
    }

    public Mesh mesh;
    public List<Vector3> tempVertices;
    public List<Vector3> tempNormals;
    public List<int> tempTriangles;
    public List<Color32> tempColors;
    public List<Vector2> tempUVs;
    /// <summary>
    /// Equals tempVertices.Count after every AddSegment, since both start at zero and both grow by
    /// each segment's vertex count.
    /// </summary>
    public int triOffset;
}

/// <summary>
/// The inspector meshes are named previousDirectionToNextDirection, and Start files them into the
/// transition table.
/// </summary>
public class VineGenerator : MonoBehaviour
{
    // NEG Y PREVIOUS SEGEMENT
    [Header("Negative Y")]
    public Mesh negYToNegY;
    public Mesh negYToPosZ;
    public Mesh negYToNegZ;
    public Mesh negYToPosX;
    public Mesh negYToNegX;

    // POS X PREVIOUS SEGMENT
    [Header("Positive X")]
    public Mesh posXToNegY;
    public Mesh posXToPosX;
    public Mesh posXToNegZ;
    public Mesh posXToPosZ;

    // NEG X PREVIOUS SEGMENT
    [Header("Negative X")]
    public Mesh negXToNegY;
    public Mesh negXToNegX;
    public Mesh negXToNegZ;
    public Mesh negXToPosZ;

    // POS Z PREVIOUS SEGMENT
    [Header("Positive Z")]
    public Mesh posZToNegY;
    public Mesh posZToPosZ;
    public Mesh posZToNegX;
    public Mesh posZToPosX;

    // NEG Z PREVIOUS SEGMENT
    [Header("Negative Z")]
    public Mesh negZToNegY;
    public Mesh negZToNegZ;
    public Mesh negZToNegX;
    public Mesh negZToPosX;

    // MATERIAL
    [Header("Vine Material")]
    public Material vineMaterial;

    /// <summary>
    /// Keyed by the previous step's direction. Each list holds five entries in VineDirection order,
    /// so MeshVine can index it with (int)next.
    /// </summary>
    Dictionary<VineDirection, List<VineTransition>> transitions;
    TerrainManager terrain;

    Vector3[] vertOffsets;
    radium.IntVec3[] voxelOffsets;
    VineDirection[] negDirs;
    radium.IntVec3[] neighbors;

    /// <summary>
    /// All combined meshes are drawn each frame; currentMesh is the last of them and the only one
    /// still receiving segments.
    /// </summary>
    List<VineMesh> meshes;
    VineMesh currentMesh;
    Vine vine;

    /// <summary>
    /// Chunks waiting to be seeded; SeedVines dequeues them under a lock on the queue itself.
    /// </summary>
    public Queue<TerrainChunk> chunks;

    float totalVineGenerationTime;
    float numVinesGenerated;
    
    void Start()
    {
        terrain = TerrainManager.instance;

        this.meshes = new List<VineMesh>();
        this.chunks = new Queue<TerrainChunk>();
        this.currentMesh = new VineMesh();
        this.vine = new Vine();
        this.meshes.Add(this.currentMesh);

        this.transitions = new Dictionary<VineDirection, List<VineTransition>>();
        this.transitions.Add(VineDirection.NEG_Y, new List<VineTransition>(5));
        this.transitions[VineDirection.NEG_Y].Add(new VineTransition(VineDirection.NEG_Y, this.negYToNegY));
        this.transitions[VineDirection.NEG_Y].Add(new VineTransition(VineDirection.POS_X, this.negYToPosX));
        this.transitions[VineDirection.NEG_Y].Add(new VineTransition(VineDirection.NEG_X, this.negYToNegX));
        this.transitions[VineDirection.NEG_Y].Add(new VineTransition(VineDirection.POS_Z, this.negYToPosZ));
        this.transitions[VineDirection.NEG_Y].Add(new VineTransition(VineDirection.NEG_Z, this.negYToNegZ));

        this.transitions.Add(VineDirection.POS_X, new List<VineTransition>(4));
        this.transitions[VineDirection.POS_X].Add(new VineTransition(VineDirection.NEG_Y, this.posXToNegY));
        this.transitions[VineDirection.POS_X].Add(new VineTransition(VineDirection.POS_X, this.posXToPosX));
        // Reversal entries carry no mesh. GrowVine's reversal check and its NEG_Y fallback keep
        // MeshVine from ever choosing them.
        this.transitions[VineDirection.POS_X].Add(new VineTransition(VineDirection.NEG_X, null));
        this.transitions[VineDirection.POS_X].Add(new VineTransition(VineDirection.POS_Z, this.posXToPosZ));
        this.transitions[VineDirection.POS_X].Add(new VineTransition(VineDirection.NEG_Z, this.posXToNegZ));

        this.transitions.Add(VineDirection.NEG_X, new List<VineTransition>(4));
        this.transitions[VineDirection.NEG_X].Add(new VineTransition(VineDirection.NEG_Y, this.negXToNegY));
        this.transitions[VineDirection.NEG_X].Add(new VineTransition(VineDirection.POS_X, null));
        this.transitions[VineDirection.NEG_X].Add(new VineTransition(VineDirection.NEG_X, this.negXToNegX));
        this.transitions[VineDirection.NEG_X].Add(new VineTransition(VineDirection.POS_Z, this.negXToPosZ));
        this.transitions[VineDirection.NEG_X].Add(new VineTransition(VineDirection.NEG_Z, this.negXToNegZ));

        this.transitions.Add(VineDirection.POS_Z, new List<VineTransition>(4));
        this.transitions[VineDirection.POS_Z].Add(new VineTransition(VineDirection.NEG_Y, this.posZToNegY));
        this.transitions[VineDirection.POS_Z].Add(new VineTransition(VineDirection.POS_X, this.posZToPosX));
        this.transitions[VineDirection.POS_Z].Add(new VineTransition(VineDirection.NEG_X, this.posZToNegX));
        this.transitions[VineDirection.POS_Z].Add(new VineTransition(VineDirection.POS_Z, this.posZToPosZ));
        this.transitions[VineDirection.POS_Z].Add(new VineTransition(VineDirection.NEG_Z, null));

        this.transitions.Add(VineDirection.NEG_Z, new List<VineTransition>(4));
        this.transitions[VineDirection.NEG_Z].Add(new VineTransition(VineDirection.NEG_Y, this.negZToNegY));
        this.transitions[VineDirection.NEG_Z].Add(new VineTransition(VineDirection.POS_X, this.negZToPosX));
        this.transitions[VineDirection.NEG_Z].Add(new VineTransition(VineDirection.NEG_X, this.negZToNegX));
        this.transitions[VineDirection.NEG_Z].Add(new VineTransition(VineDirection.POS_Z, null));
        this.transitions[VineDirection.NEG_Z].Add(new VineTransition(VineDirection.NEG_Z, this.negZToNegZ));
    
        // Reads terrain.data here, so TerrainManager.instance and its data must exist by the time
        // Start runs.
        float vs = terrain.data.voxelSize;

        // Both this table (world units, scaled by voxel size) and voxelOffsets (voxel units) are
        // indexed by (int)VineDirection, so their order must stay NEG_Y, POS_X, NEG_X, POS_Z,
        // NEG_Z.
        this.vertOffsets = new Vector3[]
        {
            new Vector3(0.0f, -vs, 0.0f),    // NEG Y
            new Vector3(vs,   0.0f, 0.0f),   // POS X
            new Vector3(-vs,  0.0f, 0.0f),   // NEG X
            new Vector3(0.0f, 0.0f, vs),    // POS Z
            new Vector3(0.0f, 0.0f, -vs)    // NEG Z
        };

        this.voxelOffsets = new radium.IntVec3[]
        {
            new radium.IntVec3(0, -1, 0),   // NEG Y
            new radium.IntVec3(1,  0, 0),   // POS X
            new radium.IntVec3(-1, 0, 0),   // NEG X
            new radium.IntVec3(0,  0, 1),   // POS Z
            new radium.IntVec3(0,  0,-1),   // NEG Z
        };

        // The six face neighbours, including up, used to test whether a candidate cell touches
        // solid terrain.
        this.neighbors = new radium.IntVec3[]
        {
            new radium.IntVec3( 0,  1,  0), // UP
            new radium.IntVec3( 0, -1,  0), // DOWN
            new radium.IntVec3( 1,  0,  0), // POS X
            new radium.IntVec3(-1,  0,  0), // NEG X
            new radium.IntVec3( 0,  0,  1), // POS Z
            new radium.IntVec3( 0,  0, -1), // NEG Z
        };

        // Maps each direction's index to its opposite, so negDirs[(int)lastStep] is the step
        // straight back; NEG_Y maps to itself and is exempted by the jj > 0 test in GrowVine.
        this.negDirs = new VineDirection[]
        {
            VineDirection.NEG_Y,
            VineDirection.NEG_X,
            VineDirection.POS_X,
            VineDirection.NEG_Z,
            VineDirection.POS_Z,
        };

        // Started last so the tables above exist before the first vine is grown.
        StartCoroutine(this.SeedVines());
    }
    
    // Update is called once per frame
    void Update()
    {
        // DrawMesh draws only for the current frame, so the vines must be resubmitted on every
        // Update.
        RenderVines();
    }
    
    void RenderVines()
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        int layer = 15;

        Material r = vineMaterial;

        // With no Camera on this object this is null, and DrawMesh then draws into all cameras.
        Camera cam = GetComponent<Camera>();

        int subMesh = 0;
        bool castShadows = true;
        bool receiveShadows = true;

        foreach(VineMesh mesh in this.meshes)
        {
            // The identity matrix is used because AddSegment has already moved every vertex to its
            // world position.
            Graphics.DrawMesh(
                mesh: mesh.mesh,
                matrix: Matrix4x4.identity,
                material: r,
                layer: layer,
                camera: cam,
                submeshIndex: subMesh,
                properties: block,
                castShadows: castShadows,
                receiveShadows: receiveShadows
            );
        }
    }

    void CreateNewVine(radium.IntVec3 start)
    {
        // Order matters: Reset clears the steps, GrowVine fills them and MeshVine reads them.
        this.vine.Reset(start);
        this.GrowVine();
        this.MeshVine();
    }
    
    void GrowVine()
    {
        // The integer Range excludes 3, giving 1 or 2. The vine's last steps skip the search and
        // can only drop straight down.
        float maxFatness = UnityEngine.Random.Range(1, 3);
        radium.IntVec3 segment = this.vine.start;

        for(int ii = 0; ii < Vine.MAXSEGS; ++ii)
        {
            // Allows up to vineLen + 1 steps, capped by the outer loop at MAXSEGS.
            if(ii > vine.vineLen)
            {
                break;
            }

            bool foundValidSpot = false;
            int idx = 0;

            for(int jj = 0; jj < 5; ++jj)
            {
                // Tail rule: with vineLen 10 and maxFatness 2, only ii 0 to 7 search. Steps 8 to
                // 10 fall through to the straight-down fallback, which ends the vine if the cell
                // below is solid.
                if(ii >= vine.vineLen - maxFatness)
                {
                    break;
                }

                // Skips the direction that would reverse the previous step; jj 0 (down) is never
                // skipped.
                if(ii > 0 && jj > 0 && jj == (int)this.negDirs[(int)this.vine.steps[ii-1]])
                {
                    continue;
                }

                // Directions are tried in table order, so down wins whenever its cell qualifies.
                radium.IntVec3 off = segment + voxelOffsets[jj];

                if(terrain.GetWorldVoxel(off) != 0)
                {
                    continue;
                }
                
                // try to see if any of these voxels are solid
                bool foundSolid = false;

                // The empty candidate must touch at least one solid voxel on some face, so the
                // vine clings to terrain.
                for(int kk = 0; kk < 6; ++kk)
                {
                    if(terrain.GetWorldVoxel(off + this.neighbors[kk]) != 0)
                    {
                        foundSolid = true;
                        break;
                    }
                }

                if(foundSolid)
                {
                    foundValidSpot = true;
                    idx = jj;
                    break;
                }
            }

            // When no clinging cell is found, the vine hangs straight down into empty space, or
            // stops if the cell below is solid.
            if(!foundValidSpot)
            {
                if(this.terrain.GetWorldVoxel(segment + voxelOffsets[0]) == 0)
                {
                    idx = 0;
                }
                else
                {
                    break;
                }
            }

            // Only directions are recorded; MeshVine replays them from start to recover positions.
            this.vine.steps.Add((VineDirection)idx);
            segment += this.voxelOffsets[idx];
        }
    }

    void MeshVine()
    {
        // vinePos is the world position of the cell where the current segment begins; segment is
        // the voxel the step ends in and is used only for lighting.
        Vector3 vinePos = terrain.WorldVoxelToWorldSpace(this.vine.start);
        radium.IntVec3 segment = this.vine.start;
        Color32 lv = new Color32();

        for(int ii = 0; ii < this.vine.steps.Count; ++ii)
        {
            // The first segment is treated as if it arrived from above.
            VineDirection prev = ii == 0 ? VineDirection.NEG_Y : this.vine.steps[ii-1];
            VineDirection dir = this.vine.steps[ii];

            segment += this.voxelOffsets[(int)dir];

            // The light at the end cell becomes a grey vertex colour, with r, g and b equal, for
            // the whole segment.
            byte q = terrain.GetLightValueAtWorldVoxel(segment);
            lv.r = q;
            lv.g = q;
            lv.b = q;
            
            Mesh m = transitions[prev][(int)dir].mesh;
            // For steps [NEG_Y, POS_X], segment 0 sits at start and segment 1 sits one voxel below
            // start.
            vinePos += (ii == 0 ? Vector3.zero : this.vertOffsets[(int)prev]);
            
            this.AddSegment(m, lv, vinePos);
        }
    }
    
    void AddSegment(Mesh segment, Color32 c, Vector3 vertOffset)
    {
        // Starts a new combined mesh before this one would reach 20000 vertices, which keeps
        // indices well within the 65535 that a 16-bit index buffer can address. The full mesh is
        // uploaded first so it keeps drawing.
        if(this.currentMesh.tempVertices.Count + segment.vertices.Length >= 20000)
        {
            this.currentMesh.UploadMesh();
            this.currentMesh = new VineMesh();
            this.meshes.Add(this.currentMesh);
        }

        // The counts taken before appending mark where this segment's data begins.
        int numVerts = this.currentMesh.tempVertices.Count;
        int numTris = this.currentMesh.tempTriangles.Count;

        this.currentMesh.tempVertices.AddRange(segment.vertices);
        this.currentMesh.tempNormals.AddRange(segment.normals);
        // Segment meshes need normals and uvs as long as their vertices, or the parallel lists
        // fall out of step.
        this.currentMesh.tempTriangles.AddRange(segment.triangles);
        this.currentMesh.tempUVs.AddRange(segment.uv);
        
        for(int ii = 0; ii < segment.vertices.Length; ++ii)
        {
            // Moves the copied local vertices to the segment's world position in place.
            this.currentMesh.tempVertices[numVerts + ii] += vertOffset;
            this.currentMesh.tempColors.Add(c);
        }

        for(int ii = 0; ii < segment.triangles.Length; ++ii)
        {
            // Rebases the indices: with 40 vertices already present, the segment's index 0 becomes
            // 40.
            this.currentMesh.tempTriangles[numTris + ii] += this.currentMesh.triOffset;
        }
        
        this.currentMesh.triOffset += segment.vertices.Length;
    }

    /// <summary>
    /// Runs forever as a coroutine and yields a frame after each vine and each chunk, so seeding is
    /// spread over frames.
    /// </summary>
    System.Collections.IEnumerator SeedVines()
    {
        while(true)
        {
            if(chunks.Count > 0)
            {
                TerrainChunk chunk;
                
                lock(chunks)
                {
                    chunk = chunks.Dequeue();
                }

                // A chunk already seeded is dropped; this path waits a frame and skips the
                // trailing yield.
                if(chunk.hasVines)
                {
                    yield return null;
                    continue;
                }

                radium.IntVec3 v = new radium.IntVec3();
                radium.IntVec3 below = new radium.IntVec3();

                for(int ii = 0; ii < 20; ++ii)
                {
                    // Picks a random chunk-local column with x and z from 0 to 31; 20 columns are
                    // tried per chunk.
                    v.Set(UnityEngine.Random.Range(0, 32), 255, UnityEngine.Random.Range(0, 32));
                    v.y = 255;

                    // Scans y from 255 down to 20, so one column can seed several vines, one under
                    // each qualifying overhang.
                    while(v.y >= 20)
                    {
                        byte mat = chunk.voxels.GetVoxel(v);

                        if(mat != 0)
                        {
                            // Only material codes 12 and 1 can seed a vine, and only when the
                            // voxel beneath is empty.
                            if(mat == 12 || mat == 1)
                            {
                                below.Set(v.x, v.y-1, v.z);

                                if(chunk.voxels.GetVoxel(below) == 0)
                                {
                                    // Adding wsOffset turns the chunk-local position into the
                                    // world voxel coordinates that GrowVine and MeshVine use.
                                    this.CreateNewVine(v + chunk.wsOffset);
                                    yield return null;
                                }
                            }
                        }

                        --v.y;
                    }
                }

                // Uploads once per chunk so the new vines appear; meshes that filled earlier were
                // already uploaded by AddSegment.
                this.currentMesh.UploadMesh();
                // Marks the chunk so it is skipped if it is queued again.
                chunk.hasVines = true;
            }

            yield return null;
        }
    }
}
