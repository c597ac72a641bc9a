/*
 * Holds the reusable vertex, color, triangle and UV lists a mesher fills, and a MeshUpdate record
 * naming a chunk and the submeshes flagged for it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MesherData
{
	public List<Vector3> verts;
	public List<Color32> colors;
	public List<int> triangles;
	public List<Vector2> uvs;
	
	public MesherData(int width, int height)
	{
		// Capacity guess of one vertex per voxel with three triangle indices each; List.Clear
		// keeps this capacity for reuse.
		int costimate = (width * width * height);
		
		verts = new List<Vector3>(costimate);
		colors = new List<Color32>(costimate);
		triangles = new List<int>(costimate * 3);
		uvs = new List<Vector2>(costimate);
	}
	
	public void ClearData()
	{
		verts.Clear();
		colors.Clear();
		triangles.Clear();
		uvs.Clear();
	}
}

public class MeshUpdate
{
	public TerrainChunk chunk;
	public MesherData mesher_data;
	public bool[] submeshes = new bool[TerrainData.SUBMESHES];
	
	/// <summary>
	/// Two updates are equal when they name the same chunk object.
	/// </summary>
	public override bool Equals(System.Object obj)
	{
		if(obj == null) {
			return false;
		}
		if(obj.GetType() != GetType()) {
			return false;
		}
		MeshUpdate item = (MeshUpdate)obj;
		return (item.chunk == this.chunk);
	}
	
	/// <summary>
	/// Packs the chunk coordinates, so (1, 2, 3) gives 1002003; equal updates share a chunk and so
	/// share a hash.
	/// </summary>
	public override int GetHashCode()
	{
		return ((chunk.chunkCoord.x * 1000000) + 
		 (chunk.chunkCoord.y * 1000) + 
		 (chunk.chunkCoord.z));
	}
}
