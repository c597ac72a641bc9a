/*
 * Turns a chunk's voxel grid into mesh data by greedy meshing. GenerateReducedMesh sweeps each of
 * the three axes and builds a mask of visible faces for each slice. It then merges equal mask
 * cells into rectangles and appends one quad per rectangle to a MesherData. GenerateMeshData
 * clears that MesherData, runs the sweep and copies the lists into arrays; SetMeshData later moves
 * those arrays into a new Mesh and drops them, so the two must run in that order. Each vertex
 * color packs a face direction, an AO level and a texture tile index, while UVData precomputes
 * per-material offsets in a 16 by 16 tile grid.
 */
using UnityEngine;
using radium;

/// <summary>
/// Packs per-vertex data into a Color32: r holds a face direction 0 to 5 (0 to 2 are +x, +y, +z and
/// 3 to 5 the same axes negated), g holds an AO level 0 to 3, b holds a tile index, and alpha is 0.
/// </summary>
public struct PackedVertColor
{
    public static Color32 SetNormalAndAO(int dim, int ao, int mat)
    {
        return new Color32((byte)dim, (byte)ao, (byte)mat, 0);
    }

    public static Color32 NegateNormal(Color32 input)
    {
        // Adding 3 modulo 6 maps each direction to its opposite on the same axis (0 and 3, 1 and
        // 4, 2 and 5), so a +y face (1) becomes 4; AO and tile are kept.
        return new Color32((byte)((input.r+3)%6), input.g, input.b, input.a);
    }
}

/// <summary>
/// Precomputes texture coordinates for 128 materials on a 16 by 16 grid of tiles, each 1/16 of the
/// texture wide. Material i owns two adjacent slots, 2i for its sides and 2i+1 for its top, so the
/// 256 slots fill the grid exactly.
/// </summary>
public static class UVData
{
    static int num_materials = 128;
    /// <summary>
    /// Four corners per material, stored at i*4 to i*4+3 in the order of default_uvs.
    /// </summary>
    public static Vector2[] uvs_per_material = new Vector2[num_materials * 4];
    public static Vector2[] top_face_uvs = new Vector2[num_materials * 4];
    /// <summary>
    /// Bottom-left offset of each material's side tile, one entry per material.
    /// </summary>
    public static Vector2[] uv_offsets_per_mat = new Vector2[num_materials];

    static UVData()
    {
        float unit_scale = 0.0625f;

        Vector2[] default_uvs = new Vector2[4];
        default_uvs[0].Set(0, 0);
        default_uvs[1].Set(0, unit_scale);
        default_uvs[2].Set(unit_scale, unit_scale);
        default_uvs[3].Set(unit_scale, 0);

        for(int i = 0; i < num_materials; ++i)
        {
            // Slot 2i sits at row 2i/16 and column 2i%16; for i = 9, slot 18 gives row 1, column 2
            // and an offset of (0.125, 0.0625).
            int y = (i*2) / 16;
            int x = i*2 - y*16;
            Vector2 offsets = new Vector2(x * unit_scale, y * unit_scale);

            uv_offsets_per_mat[i] = offsets;

            uvs_per_material[i*4+0] = default_uvs[0] + offsets;
            uvs_per_material[i*4+1] = default_uvs[1] + offsets;
            uvs_per_material[i*4+2] = default_uvs[2] + offsets;
            uvs_per_material[i*4+3] = default_uvs[3] + offsets;

            // The top tile is the next slot. Because 2i is even it is never the last column, so
            // 2i+1 stays on the same row; for i = 9 that is slot 19 at row 1, column 3.
            y = (i*2+1) / 16;
            x = i*2+1 - y*16;
            offsets.Set(x*unit_scale, y*unit_scale);

            top_face_uvs[i*4+0] = default_uvs[0] + offsets;
            top_face_uvs[i*4+1] = default_uvs[1] + offsets;
            top_face_uvs[i*4+2] = default_uvs[2] + offsets;
            top_face_uvs[i*4+3] = default_uvs[3] + offsets;
        }
    }
}

public class TerrainMesh
{

    private int width;
    private int height;
    /// <summary>
    /// Added to every y before voxel lookups and vertex positions, so this mesh covers container
    /// rows start_height to start_height+height-1.
    /// </summary>
    private int start_height;
    private float voxel_size;

    public TerrainChunk chunk;
    public VoxelContainer voxels;
    public Mesh mesh;
    public bool is_empty;

    /// <summary>
    /// Filled by GenerateMeshData and set back to null by SetMeshData.
    /// </summary>
    public Vector3[] verts;
    public Color32[] colors;
    public int[] triangles;
    public Vector2[] uvs;

    private static float PROFILE_TIME;
    private static int PROFILE_NUM_MESHED;

    /// <summary>
    /// Scratch state reused by every GenerateReducedMesh call on this instance, so two concurrent
    /// calls on one instance would overwrite each other. x is the sweep cursor, q the unit step
    /// along the current axis and o the offset of an AO sample.
    /// </summary>
    private int[] x = new int[3];
    private int[] q = new int[3];
    private int[] o = new int[3];
    private int[] temp_ao = new int[4];
    /// <summary>
    /// Grid size per axis: x and z span width, y spans height.
    /// </summary>
    private int[] dim = new int[3];
    private IntVec3 pos_a = new IntVec3();
    private IntVec3 pos_b = new IntVec3();
    private float swap_ao;
    private int[] nm = new int[8];
    private Vector3 bottom_left = new Vector3();
    private Vector3 top_left = new Vector3();
    private Vector3 top_right = new Vector3();
    private Vector3 bottom_right = new Vector3();
    private Vector4 bl_offset = new Vector3();
    private Vector4 br_offset = new Vector3();
    private Vector4 tl_offset = new Vector3();
    private Vector4 tr_offset = new Vector3();
    /// <summary>
    /// Face masks for one slice: vert_slice covers a width by height plane, horiz_slice a width by
    /// width plane.
    /// </summary>
    private MeshSliceQuad[] vert_slice;
    private MeshSliceQuad[] horiz_slice;
    private Vector3 temp = new Vector3();
    private int[] du = new int[3];
    private int[] dv = new int[3];

    public TerrainMesh(  TerrainChunk in_chunk,
                         int in_width, int in_height,
                         int in_start_height,
                         float in_voxel_size,
                         VoxelContainer in_voxels)
    {
        chunk = in_chunk;

        width = in_width;
        height = in_height;
        start_height = in_start_height;
        voxel_size = in_voxel_size;
        voxels = in_voxels;
        is_empty = true;

        dim[0] = width;
        dim[1] = height;
        dim[2] = width;

        vert_slice = new MeshSliceQuad[width*height];
        horiz_slice = new MeshSliceQuad[width*width];
    }

    /// <summary>
    /// The shared MesherData is cleared, filled by the sweep and then copied out with ToArray, so
    /// it can be reused for another chunk once this returns.
    /// </summary>
    public void GenerateMeshData(MesherData mesh_data)
    {
        mesh_data.ClearData();
        GenerateReducedMesh( ref mesh_data);
        verts = mesh_data.verts.ToArray();
        colors = mesh_data.colors.ToArray();
        triangles = mesh_data.triangles.ToArray();
        uvs = mesh_data.uvs.ToArray();
        // An all-air chunk, or one whose faces were all culled, leaves is_empty true.
        is_empty = mesh_data.verts.Count <= 0 ? true : false;
    }

    /// <summary>
    /// Must follow GenerateMeshData: afterwards the arrays are null, so a second call would pass
    /// null data to the Mesh.
    /// </summary>
    public void SetMeshData()
    {
        mesh = new Mesh();
        mesh.name = chunk.name;
        // Vertices are assigned before triangles so the indices refer to vertices the Mesh already
        // has.
        mesh.vertices = verts;
        mesh.colors32 = colors;
        mesh.triangles = triangles;
        mesh.uv = uvs;
        // Passing true makes the mesh no longer readable from script after the upload.
        mesh.UploadMeshData(true);

        verts = null;
        colors = null;
        triangles = null;
        uvs = null;
    }

    // AO  0.33  0.39  0.58  1.0
    static float[] AO = {0.33f, 0.39f, 0.58f, 1.0f};
    /// <summary>
    /// AO holds brightness factors by AO level, where 3 means no occluding neighbours and full
    /// brightness. For axis d, u and v are the other two axes; each slice compares the voxel pair
    /// across one plane, fills the mask, then merges and emits quads before moving on.
    /// </summary>
    private void GenerateReducedMesh(ref MesherData mesh_data)
    {
        //Sweep over 3 axes
        for(int d = 0; d < 3; ++d)
        {
            // u and v follow d cyclically: d=0 gives (y, z), d=1 gives (z, x) and d=2 gives (x,
            // y).
            int i, j, k, l, w, h, u = (d+1)%3, v = (d+2)%3;
            x[0] = 0;
            x[1] = 0;
            x[2] = 0;

            q[0] = 0;
            q[1] = 0;
            q[2] = 0;
            // q is the unit step along d, so pos_b is always the neighbour of pos_a on the
            // positive side.
            q[d] = 1;

            o[0] = 0;
            o[1] = 0;
            o[2] = 0;

            temp_ao[0] = 0;
            temp_ao[1] = 0;
            temp_ao[2] = 0;
            temp_ao[3] = 0;

            bool m1_transparent, m2_transparent, m1_not_air, m2_not_air;
            float n, p;

            MeshSliceQuad[] mask;
            // The sweeps along x and z have a width by height plane and use vert_slice; the sweep
            // along y uses horiz_slice unless width equals height.
            if(dim[u]*dim[v] == width*height)
            {
                mask = vert_slice;
            }
            else
            {
                mask = horiz_slice;
            }

            // Starting at -1 makes the first comparison pair the layer just outside the chunk with
            // layer 0; the last pairs layer dim[d]-1 with the outside layer dim[d].
            for(x[d] = -1; x[d] < dim[d];)
            {
                // In these two slices one voxel of the pair lies outside the chunk, so reads go
                // through GetVoxelOuterFour instead of GetVoxel.
                bool is_chunk_boundary = (x[d] == (dim[d]-1)) || (x[d] == -1);

                int n1 = 0;
                for(x[v] = 0; x[v] < dim[v];)
                {
                    for(x[u] = 0; x[u] < dim[u];)
                    {
                        pos_a.Set(x[0],       x[1],       x[2]);
                        pos_b.Set(x[0]+q[0],  x[1]+q[1],  x[2]+q[2]);
                        // Voxel lookups use container heights, so start_height shifts y while the
                        // mask indices stay local.
                        pos_a.y += start_height;
                        pos_b.y += start_height;

                        int voxel_1 = is_chunk_boundary ? voxels.GetVoxelOuterFour(pos_a) : voxels.GetVoxel(pos_a);
                        int voxel_2 = is_chunk_boundary ? voxels.GetVoxelOuterFour(pos_b) : voxels.GetVoxel(pos_b);

                        m1_transparent = Vox.transparent[voxel_1];
                        m2_transparent = Vox.transparent[voxel_2];

                        // Material 0 is air. A positive mask value is voxel_1's material facing
                        // +d, a negative one is voxel_2's negated material facing -d, and 0 means
                        // no face. Two opaque solids, or two transparent ones, match no branch
                        // below and keep the cell's current value; that value is 0 because the
                        // merge pass zeroes every cell it emits.
                        m1_not_air = voxel_1 != 0;
                        m2_not_air = voxel_2 != 0;

                        // No faces on the inside seems to cut about .5-1 ms off our time
                        if(!m1_not_air && !m2_not_air)
                        {
                            mask[n1].mat = 0;
                        }

                        // Solid materials cull faces over transparent air, or transparent materials
                        // Transparent stuff in air culls faces of solids nearby
                        else if(m1_not_air && m1_transparent && m2_not_air && !m2_transparent)
                        {
                            mask[n1].mat = -voxel_2;
                        }
                        else if(m1_not_air && !m1_transparent && m2_not_air && m2_transparent)
                        {
                            mask[n1].mat = voxel_1;
                        }

                        // Transparent can cull faces of more transparent in air still (chance to do better here, such as in submerse generation)
                        // Else side goes back to transparent
                        else if(!m1_not_air && m2_not_air)
                        {
                            mask[n1].mat = -voxel_2;
                        }
                        else if(m1_not_air && !m2_not_air)
                        {
                            mask[n1].mat = voxel_1;
                        }

                        // When voxels is part of the outermost cache, need to make sure we extract all verts correctly
                        // This culling code seems convoluted but maybe that's just how it is
                        if(x[d] == (dim[d]-1) && mask[n1].mat > 0)
                        {
                            // On the last slice a positive face belongs to an inside voxel
                            // pointing out of the chunk: an opaque one is dropped and a
                            // transparent one is reversed to face -d.
                            if(m1_not_air && !m1_transparent)
                            {
                                mask[n1].mat = 0;
                            }
                            else if(m1_not_air && m1_transparent)
                            {
                                mask[n1].mat *= -1;
                            }
                        }

                        // The mirror rule applies to negative faces on the first slice. After both
                        // checks, slice -1 holds only +d faces and the last slice only -d faces.
                        if(x[d] == -1 && mask[n1].mat < 0)
                        {
                            if(m2_not_air && !m2_transparent)
                            {
                                mask[n1].mat = 0;
                            }
                            else if(m2_not_air && m2_transparent)
                            {
                                mask[n1].mat *= -1;
                            }
                        }

                        // Slightly unrolling this lookup doesn't gain us much
                        if(mask[n1].mat != 0)
                        {
                            // AO is sampled in the layer the face looks into: x[d]+1 for a +d
                            // face, x[d] for a -d face.
                            o[d] = (mask[n1].mat < 0) ? 0 : 1;

                            // AO lookup around the front if it's facing this way, otherwise the back
                            int index = 0;
                            // Visits the eight in-plane neighbours, with s along u from +1 to -1
                            // and r along v from -1 to +1, skipping the centre. nm[0..2] are the
                            // u+1 row, nm[3] and nm[4] the u row, and nm[5..7] the u-1 row, each
                            // row in v-1, v, v+1 order.
                            for(int s = 1; s > -2; s--)
                            {
                                for(int r = -1; r < 2; ++r)
                                {
                                    if(r == 0 && s == 0)
                                    {
                                        continue;
                                    }
                                    o[v] = r;
                                    o[u] = s;

                                    int r1 = x[u] + o[u];
                                    int r2 = x[v] + o[v];
                                    int r3 = x[d] + o[d];
                                    // A sample at or past a grid edge on two or more axes counts
                                    // as empty without a lookup.
                                    int chunk_boundaries = 0 + (r1 < 0 || r1 >= dim[u]-1 ? 1 : 0)
                                                           + (r2 < 0 || r2 >= dim[v]-1 ? 1 : 0)
                                                           + (r3 < 0 || r3 >= dim[d]-1 ? 1 : 0);

                                    if(chunk_boundaries > 1)
                                    {
                                        nm[index] = 0;
                                    }
                                    else
                                    {
                                        pos_a.Set(x[0]+o[0], x[1]+o[1], x[2]+o[2]);
                                        pos_a.y += start_height;
                                        nm[index] = (voxels.GetVoxelOuterFour(pos_a) == 0 ? 0 : 1);
                                    }
                                    ++index;
                                }
                            }

                            // Some proper bit ordering of the above and a table lookup would be much nicer
                            // but this is probably slightly easier to debug for now (and gets used infrequently)

                            temp_ao[0] = (nm[6]== 1 && nm[3]== 1) ? 0 : 3 - (nm[6]+nm[3]+nm[5]);
                            // Each corner uses its two edge neighbours and the diagonal between
                            // them: temp_ao[0] is the (-u,-v) corner, [1] is (+u,-v), [2] is
                            // (+u,+v) and [3] is (-u,+v). Two occupied edges give 0, otherwise the
                            // value is 3 minus the count; for example one occupied edge and a free
                            // diagonal give 2.
                            temp_ao[1] = (nm[1]== 1 && nm[3]== 1) ? 0 : 3 - (nm[1]+nm[3]+nm[0]);
                            temp_ao[2] = (nm[1]== 1 && nm[4]== 1) ? 0 : 3 - (nm[1]+nm[4]+nm[2]);
                            temp_ao[3] = (nm[6]== 1 && nm[4]== 1) ? 0 : 3 - (nm[6]+nm[4]+nm[7]);

                            // Auto flipping index buffer here results in more indexes, but allows us to maintain
                            // reasonable padding around the edges that prevents some seams, and looks better (it's
                            // more intuitive for a a normal-mapper).

                            // To avoid the above more we could move materials below AO and always pad
                            // with a 0, slightly increases memory usage (and unmerged verts but they're cheap-ish)

                            if(mask[n1].mat > 0)
                            {
                                // Stored in the order the quad's vertices are emitted for a +d
                                // face.
                                mask[n1].a00 = temp_ao[0];
                                mask[n1].a01 = temp_ao[1];
                                mask[n1].a11 = temp_ao[2];
                                mask[n1].a10 = temp_ao[3];
                            }
                            else
                            {
                                // For -d faces the emit pass swaps corners along v, so the values
                                // are stored mirrored; the first emitted vertex then sits at the
                                // (-u,+v) corner.
                                mask[n1].a00 = temp_ao[3];
                                mask[n1].a01 = temp_ao[2];
                                mask[n1].a11 = temp_ao[1];
                                mask[n1].a10 = temp_ao[0];
                            }
                        }

                        x[u]++;
                        n1++;
                    }

                    x[v]++;
                }

                // Advancing x[d] first puts the quads on the plane shared by the two compared
                // layers: comparing layers 4 and 5 emits at coordinate 5.
                x[d]++;

                n1 = 0;
                // loop through the mask, separated by dimensions
                for(int temp_height = 0; temp_height < dim[v]; temp_height++)
                {
                    // loop through the mask, separated by dimensions
                    for (int temp_width = 0; temp_width < dim[u]; )
                    {
                        int cur_material = mask[n1].mat;

                        if(cur_material == 0)
                        {
                            ++temp_width;
                            ++n1;
                            continue;
                        }

                        // Extends along the row while the next cell compares equal under
                        // MeshSliceQuad's equality, stopping at the row end.
                        for(w = 1; temp_width + w < dim[u] && mask[n1] == mask[n1+w]; ++w)
                        {

                        }

                        // The rectangle then grows along v one row at a time and stops at the
                        // first row where any of its w cells differs, or at the last row; h ends
                        // as the row count.
                        bool done = false;
                        // Again takes longer but goes less distance
                        for(h = 1; temp_height + h < dim[v]; ++h)
                        {
                            for(k = 0; k < w; ++k)
                            {
                                //if we find a non meshed material or mismatching voxel type
                                if(mask[n1] != mask[n1+k+h*dim[u]])
                                {
                                    done = true;
                                    break;
                                }
                            }
                            if(done)
                            {
                                break;
                            }
                        }

                        x[u] = temp_width;
                        x[v] = temp_height;

                        du[0] = 0;
                        du[1] = 0;
                        du[2] = 0;

                        dv[0] = 0;
                        dv[1] = 0;
                        dv[2] = 0;
                        // The rectangle spans w cells along u and h cells along v.
                        dv[v] = h;
                        du[u] = w;

                        // The corner names do not follow the axes: bottom_left is the origin,
                        // top_left is w along u, bottom_right is h along v and top_right is both.
                        bottom_left.Set (x[0],          x[1],          x[2]);
                        top_left.Set    (x[0]+du[0],    x[1]+du[1],    x[2]+du[2]);
                        top_right.Set   (x[0]+du[0]+dv[0],  x[1]+du[1]+dv[1],  x[2]+du[2]+dv[2]);
                        bottom_right.Set(x[0]+dv[0],    x[1]+dv[1],    x[2]+dv[2]);

                        bottom_left.y += start_height;
                        top_left.y += start_height;
                        top_right.y += start_height;
                        bottom_right.y += start_height;

                        Vector3 vface_move =  (top_right-top_left).normalized;
                        Vector3 hface_move = (bottom_right-bottom_left).normalized;
                        Vector3 uface_move =  (top_left-bottom_left).normalized;
                        Vector3 dface_move = (top_right-bottom_right).normalized;

                        // Each offset points from its corner diagonally away from the quad's
                        // centre, within the quad's plane.
                        bl_offset = (-hface_move + -uface_move).normalized;
                        tl_offset = (-vface_move + uface_move).normalized;
                        tr_offset = (vface_move + dface_move).normalized;
                        br_offset = (hface_move + -dface_move).normalized;

                        // Corners move 0.003 voxels outward before scaling, so the final shift is
                        // 0.003 times voxel_size.
                        float v_move_size = 0.003f;
                        bottom_left += (Vector3)bl_offset*v_move_size;
                        top_left += (Vector3)tl_offset*v_move_size;
                        top_right += (Vector3)tr_offset*v_move_size;
                        bottom_right += (Vector3)br_offset*v_move_size;

                        bottom_left *= voxel_size;
                        top_left *= voxel_size;
                        top_right *= voxel_size;
                        bottom_right *= voxel_size;

                        // Order on mesh AO to get proper diagonals, and reverse normals
                        if(cur_material < 0)
                        {
                            // Swapping along v mirrors the vertex order to match the mirrored AO
                            // stored for -d faces.
                            temp = bottom_left;
                            bottom_left = bottom_right;
                            bottom_right = temp;

                            temp = top_left;
                            top_left = top_right;
                            top_right = temp;
                        }

                        // The indices below are relative to this quad's first vertex.
                        int start_index = mesh_data.verts.Count;

                        mesh_data.verts.Add(bottom_left);
                        mesh_data.verts.Add(top_left);
                        mesh_data.verts.Add(top_right);
                        mesh_data.verts.Add(bottom_right);

                        // Normal and material lookups
                        int normal = cur_material > 0 ? d : (d+3)%6;
                        // normal is d for +d faces and d+3 for -d faces. Faces with normal 4 (-y)
                        // take their texture from Vox.bottomMaterial instead of the face's own
                        // material.
                        int material_id = normal == 4 ? Vox.bottomMaterial[Mathf.Abs(cur_material)] : Mathf.Abs(cur_material);
                        // Slot 2m serves sides and bottoms and slot 2m+1 serves +y faces; for
                        // material 9, a top face uses slot 19.
                        int uv_index = (normal == 1 && cur_material > 0) ? material_id*2+1 : material_id*2;

                        // Turns a tile slot into corner indices on a lattice 17 corners wide. Slot
                        // t sits at row t/16 and column t%16, so its first corner is row*17 +
                        // column, which equals t + t/16. u2 is one row down, u3 one row down and
                        // one to the right, and u4 one to the right; slot 18 gives 19, 36, 37 and
                        // 20.
                        int u1 = uv_index + uv_index/16;
                        int u2 = u1 + 17;
                        int u3 = u2 + 1;
                        int u4 = u1 + 1;

                        // The four colors line up with the vertex order bl, tl, tr, br and with
                        // their stored AO corners.
                        mesh_data.colors.Add(PackedVertColor.SetNormalAndAO(normal, mask[n1].a00, u1));
                        mesh_data.colors.Add(PackedVertColor.SetNormalAndAO(normal, mask[n1].a01, u2));
                        mesh_data.colors.Add(PackedVertColor.SetNormalAndAO(normal, mask[n1].a11, u3));
                        mesh_data.colors.Add(PackedVertColor.SetNormalAndAO(normal, mask[n1].a10, u4));

                        // Splits along the diagonal joining the brighter pair. With a00 and a11 at
                        // level 3 (sum 2.0), and a01 at 0 and a10 at 3 (sum 1.33), the quad is cut
                        // between vertices 0 and 2.
                        if((AO[mask[n1].a00] + AO[mask[n1].a11]) > (AO[mask[n1].a01] + AO[mask[n1].a10]))
                        {
                            mesh_data.triangles.Add(start_index + 0);
                            mesh_data.triangles.Add(start_index + 1);
                            mesh_data.triangles.Add(start_index + 2);

                            mesh_data.triangles.Add(start_index + 0);
                            mesh_data.triangles.Add(start_index + 2);
                            mesh_data.triangles.Add(start_index + 3);
                        }
                        else
                        {
                            mesh_data.triangles.Add(start_index + 0);
                            mesh_data.triangles.Add(start_index + 1);
                            mesh_data.triangles.Add(start_index + 3);

                            mesh_data.triangles.Add(start_index + 1);
                            mesh_data.triangles.Add(start_index + 2);
                            mesh_data.triangles.Add(start_index + 3);
                        }

                        // UVs carry the rectangle's size in voxels rather than atlas coordinates,
                        // while the tile index travels in the color; a 3 by 2 rectangle on d=0
                        // gets (0,0), (0,3), (2,3), (2,0).
                        if(d == 2)
                        {
                            // On z-facing quads w runs along x, and the corner order depends on
                            // the facing to match the swap above.
                            n = w;
                            p = h;
                            if(cur_material > 0)
                            {
                                mesh_data.uvs.Add(new Vector2(n, 0));
                                mesh_data.uvs.Add(new Vector2(0, 0));
                                mesh_data.uvs.Add(new Vector2(0, p));
                                mesh_data.uvs.Add(new Vector2(n, p));
                            }
                            else
                            {
                                mesh_data.uvs.Add(new Vector2(0, p));
                                mesh_data.uvs.Add(new Vector2(n, p));
                                mesh_data.uvs.Add(new Vector2(n, 0));
                                mesh_data.uvs.Add(new Vector2(0, 0));
                            }
                        }
                        else
                        {
                            n = h;
                            p = w;
                            mesh_data.uvs.Add(new Vector2(0, 0));
                            mesh_data.uvs.Add(new Vector2(0, p));
                            mesh_data.uvs.Add(new Vector2(n, p));
                            mesh_data.uvs.Add(new Vector2(n, 0));
                        }

                        // Reverse normals and winding
                        if(Vox.transparent[Mathf.Abs(cur_material)] && !is_chunk_boundary)
                        {
                            // Transparent faces off the chunk's outer slices also get a
                            // back-facing copy. It reuses the same positions, takes the opposite
                            // normal via NegateNormal, and re-adds the last six indices in reverse
                            // order plus 4 so they point at the copies.
                            start_index = mesh_data.verts.Count;

                            mesh_data.verts.Add(mesh_data.verts[start_index - 4]);
                            mesh_data.verts.Add(mesh_data.verts[start_index - 3]);
                            mesh_data.verts.Add(mesh_data.verts[start_index - 2]);
                            mesh_data.verts.Add(mesh_data.verts[start_index - 1]);

                            mesh_data.colors.Add(PackedVertColor.NegateNormal(mesh_data.colors[start_index - 4]));
                            mesh_data.colors.Add(PackedVertColor.NegateNormal(mesh_data.colors[start_index - 3]));
                            mesh_data.colors.Add(PackedVertColor.NegateNormal(mesh_data.colors[start_index - 2]));
                            mesh_data.colors.Add(PackedVertColor.NegateNormal(mesh_data.colors[start_index - 1]));

                            int tri_count = mesh_data.triangles.Count;
                            mesh_data.triangles.Add(mesh_data.triangles[tri_count - 1] + 4);
                            mesh_data.triangles.Add(mesh_data.triangles[tri_count - 2] + 4);
                            mesh_data.triangles.Add(mesh_data.triangles[tri_count - 3] + 4);
                            mesh_data.triangles.Add(mesh_data.triangles[tri_count - 4] + 4);
                            mesh_data.triangles.Add(mesh_data.triangles[tri_count - 5] + 4);
                            mesh_data.triangles.Add(mesh_data.triangles[tri_count - 6] + 4);

                            mesh_data.uvs.Add(mesh_data.uvs[start_index - 4]);
                            mesh_data.uvs.Add(mesh_data.uvs[start_index - 4]);
                            mesh_data.uvs.Add(mesh_data.uvs[start_index - 4]);
                            mesh_data.uvs.Add(mesh_data.uvs[start_index - 4]);
                        }

                        // Zero out mask
                        for(l = 0; l < h; ++l)
                        {
                            for(k = 0; k < w; ++k)
                            {
                                // Clearing the emitted rectangle stops its later rows from
                                // starting new quads. It also leaves the mask all zero for the
                                // next slice, which the unassigned fill cases rely on.
                                mask[n1+k+l*dim[u]].mat = 0;
                            }
                        }

                        // The scan resumes just past the rectangle in the current row.
                        temp_width += w;
                        n1 += w;
                    }

                }
            }
        }
    }
}
