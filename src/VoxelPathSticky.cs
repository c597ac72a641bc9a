using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using radium;



#region Sticky Path



/// <summary>
/// orientation indexes ORIENTATIONS: even and odd pairs are opposite faces (0/1 x, 2/3 y, 4/5 z).
/// </summary>
public struct PathPointSticky
{
	public IntVec3 pos;
	public byte orientation;

	public PathPointSticky(IntVec3 p)
	{
		pos = p;
		orientation = 2;
	}

	public PathPointSticky(IntVec3 p, byte o)
	{
		pos = p;
		orientation = o;
	}

	/// <summary>
	/// The result takes orientation 0, not a's orientation.
	/// </summary>
	public static PathPointSticky operator+(PathPointSticky a, IntVec3 b)
	{
		PathPointSticky n = new PathPointSticky();
		n.pos.Set(a.pos + b);
		return n;
	}
}

public struct AStartNodeSticky
{
	public PathPointSticky location;
	public float priority;

	public AStartNodeSticky(PathPointSticky l, float p)
	{
		location = l;
		priority = p;
	}
}


public class FrontierQueueSticky
{
	List<AStartNodeSticky> elements = new List<AStartNodeSticky>();

	public FrontierQueueSticky(){}

	public int Count
	{
		get{ return elements.Count; }
	}

	public void Enqueue(PathPointSticky pos, float priority)
	{
		elements.Add(new AStartNodeSticky(pos, priority));
	}

	public AStartNodeSticky Dequeue()
	{
		int bestIndex = 0;
		for (int i = 0; i < elements.Count; i++){
			if (elements[i].priority < elements[bestIndex].priority){
				bestIndex = i;
			}
		}

		AStartNodeSticky bestItem = elements[bestIndex];
		elements.RemoveAt(bestIndex);
		return bestItem;
	}

	public void Clear(){ elements.Clear(); }
}


public class VoxelPathSticky : VoxelPathBase
{
	public PathPointSticky start;
	public IntVec3 goal;
	public List<PathPointSticky> steps;

	/// <summary>
	/// Offsets from the voxel centre to the face centre for each orientation, in the same order as
	/// AStarSearchSticky.ORIENTATIONS.
	/// </summary>
	Vector3[] orientations = new Vector3[6];

	// ----------------------
	// Constructors

	public VoxelPathSticky(PathSettings s)
		: base(s)
	{
		steps = new List<PathPointSticky>(50);

		half_voxel = new Vector3(
			voxel_size * 0.5f, 
			voxel_size * 0.5f, 
			voxel_size * 0.5f
		);

		orientations[0] = Vector3.Scale(Vector3.right, half_voxel);
		orientations[1] = Vector3.Scale(Vector3.left, half_voxel);
		orientations[2] = Vector3.Scale(Vector3.up, half_voxel);
		orientations[3] = Vector3.Scale(Vector3.down, half_voxel);
		orientations[4] = Vector3.Scale(Vector3.forward, half_voxel);
		orientations[5] = Vector3.Scale(Vector3.back, half_voxel);
	}


	// -------------------------
	// Accessors


	public override Vector3 GetPosition(
		float dist, 
		out Vector3 tangent, 
		out Vector3 normal, 
		out IntVec3 block, 
		out byte orientation,
		out bool atEnd
	)
	{
		// tangent is the direction the object points
		// normal points away from the surface the step sits on

		lock (steps)
		{
		int num_steps = steps.Count;

		// Calculate fractional interpolation factor
		int index = Mathf.FloorToInt(dist);

		float frac = dist - index;

		if(index >= num_steps - 1){
			index = num_steps-2;
			frac = 1.0f;
			atEnd = true;
		}
		else atEnd = false;


		Vector3 prev = GetPosition(Mathf.Max(index-1,0));
		Vector3 curr = GetPosition(index);
		Vector3 next = GetPosition(index+1);
		Vector3 fwrd = GetPosition(Mathf.Min(index+2, num_steps-1));

		Vector3 tan1 = (curr - prev + (next - curr)).normalized;
		Vector3 tan2 = (next - curr + (fwrd - next)).normalized;
		tangent = Vector3.Lerp(tan1, tan2, frac);

		// The normal blends between the two face offsets and has length up to half a voxel, not
		// unit length.
		Vector3 n0 = orientations[steps[index].orientation];
		Vector3 n1 = orientations[steps[index+1].orientation];
		normal = Vector3.Lerp(n0, n1, frac);

		orientation = steps[index].orientation;
		block = steps[index].pos;

		return Vector3.Lerp(curr, next, frac);
		}
	}


	public override Vector3 GetStartPosition()
	{
		return GetPosition(0);
	}


	public override Vector3 GetPosition(int step)
	{
		lock (steps)
		{
		PathPointSticky ps = steps[step];
		// Places the walker on the centre of the occupied face rather than at the voxel centre.
		return ps.pos.AsVector3() * voxel_size + half_voxel + orientations[steps[step].orientation];
		}
	}
}



#endregion


#region Sticky A* Pathfinding



public struct PointAndSide
{
	public IntVec3 pos;
	public IntVec3 side;

	public PointAndSide(IntVec3 p, IntVec3 s)
	{
		pos = p;
		side = s;
	}
}


public struct OrientationOffset
{
	public IntVec3 offset;
	public byte orientation;

	public OrientationOffset(IntVec3 vec, byte orient)
	{
		offset = vec;
		orientation = orient;
	}
}


public class AStarSearchSticky
{
	public static readonly IntVec3[] ORIENTATIONS = new IntVec3[]
	{
		new IntVec3( 1, 0, 0),
		new IntVec3(-1, 0, 0),
		new IntVec3( 0, 1, 0),
		new IntVec3( 0,-1, 0),
		new IntVec3( 0, 0, 1),
		new IntVec3( 0, 0,-1)
	};

	public Dictionary<PathPointSticky, PathPointSticky> cameFrom;
	public Dictionary<PathPointSticky, float> costSoFar;

	FrontierQueueSticky frontier;
	TerrainManager terrain;
	VoxelPathSticky path;

	IntVec3 block;
	bool[] neighbor_solidity = new bool[4];
	bool[] neighbor_solidity_up = new bool[4];
 
	/// <summary>
	/// For each orientation, the four directions perpendicular to it, with their orientation
	/// indices.
	/// </summary>
	OrientationOffset[,] orthogonal_offsets = new OrientationOffset[6,4];


	// ---------------------
	// Constructor


	public AStarSearchSticky(TerrainManager t)
	{
		terrain = t;
		cameFrom = new Dictionary<PathPointSticky, PathPointSticky>();
		costSoFar = new Dictionary<PathPointSticky, float>();
		frontier = new FrontierQueueSticky();

		for(int i = 0; i < 6; i++)
		{
			// Relies on opposite faces sitting in adjacent even/odd slots.
			int opposite = (i % 2) == 0 ? i+1 : i-1; 
			int k = 0;

			for(int j = 0; j < 6; j++)
			{
				if(j == i || j == opposite) continue;
				orthogonal_offsets[i,k] = new OrientationOffset(ORIENTATIONS[j], (byte)j);
				k++;
			}
		}
	}

	// -----------------------
	// Utility


	public static float Heuristic(IntVec3 a, int orientation, IntVec3 b)
	{
		// Measures from a point half a block out along the face direction; the result is a squared
		// distance, so it grows quadratically and dominates the small step costs far from the
		// goal.
		Vector3 sphereCenter = a.AsVector3() + (0.5f * ORIENTATIONS[orientation].AsVector3());
		return (sphereCenter - b.AsVector3()).sqrMagnitude;
	}


	// -----------------------
	// A* algorithm


	public IEnumerable<PathPointSticky> Neighbors(PathPointSticky origin)
	{
		PathPointSticky neighbor = default(PathPointSticky);

		// Check if the position is floating in the air, if so yield the blocks 
		// that we can warp to if we're on the ground
		if(terrain.GetWorldVoxel(origin.pos) == 0)
		{
			// Neighbor always orientation up
			neighbor.pos = origin.pos + ORIENTATIONS[3];
			neighbor.orientation = 2;

			yield return neighbor;
			yield break;
		}

		IntVec3 block = default(IntVec3); 
		IntVec3 side_offset = default(IntVec3);

		// Check solidity of sides
		for(int i = 0; i < 4; i++)
		{
			// Check neighbors
			side_offset = orthogonal_offsets[origin.orientation, i].offset;

			block = origin.pos + side_offset;
			neighbor_solidity[i] = terrain.GetWorldVoxel(block) > 0;

			block = origin.pos + ORIENTATIONS[origin.orientation] + side_offset;
			neighbor_solidity_up[i] = terrain.GetWorldVoxel(block) > 0;
		}
			
		// Wrap over the edge onto a side face of the same block
		for(int i = 0; i < 4; i++)
		{
			// Turning onto a side face of this block needs both the side cell and the cell
			// diagonally beyond the face to be open.
			if(neighbor_solidity[i] || neighbor_solidity_up[i]) continue;
			neighbor.pos = origin.pos;
			neighbor.orientation = orthogonal_offsets[(int)origin.orientation, i].orientation;

			if(Passable(neighbor))
			{
				yield return neighbor;
			}
		}

		// Move along the orthogonal direction onto the next block, 
		// still facing the same way
		for(int i = 0; i < 4; i++)
		{
			// Sliding along needs a solid block beside to stand on and open space above it.
			if(!neighbor_solidity[i] || neighbor_solidity_up[i]) continue;
			neighbor.pos = origin.pos + orthogonal_offsets[origin.orientation, i].offset;
			neighbor.orientation = origin.orientation;

			if(Passable(neighbor))
			{
				yield return neighbor;
			}
		}
			
		// Move onto the face of the block blocking the way ahead
		block = origin.pos + ORIENTATIONS[origin.orientation];
		for(int i = 0; i < 4; i++)
		{
			if(!neighbor_solidity_up[i]) continue;
			neighbor.pos = block + orthogonal_offsets[origin.orientation, i].offset;
			int o = orthogonal_offsets[origin.orientation, i].orientation;
			// The new face points back toward the cell being left, the opposite of the offset
			// direction.
			neighbor.orientation = (o % 2 == 0 ? (byte)(o+1) : (byte)(o-1));

			if(Passable(neighbor))
			{
				yield return neighbor;
			}
		}
	}


	/// <summary>
	/// Only altitude is checked; solidity is judged inside Neighbors.
	/// </summary>
	public bool Passable(PathPointSticky p)
	{
		// Don't allow paths to go out bounds
		if(p.pos.y < path.settings.minAltitude){
			return false;
		}

		if(p.pos.y > path.settings.maxAltitude){
			return false;
		}

		return true;
	}


	public void CalculatePath(PathJob path_job)
	{
		path = path_job.path_sticky;

		PathPointSticky start  = path.start;
		IntVec3 goal = path.goal;

		// Get the surface block closest to the goal
		goal = terrain.FindClosestSurfaceBlock(goal, 20);

		cameFrom.Clear();
		costSoFar.Clear();
		frontier.Clear();

		int num_checks = 0;

		// Beginning data for A*
		frontier.Enqueue(start, 0);
		cameFrom[start] = start;
		costSoFar[start] = 0;

		AStartNodeSticky current = new AStartNodeSticky(start, 0);
		AStartNodeSticky best_search = current;
		float best_dist = float.PositiveInfinity;

		// Search through nodes starting from start position
		while (frontier.Count > 0)
		{
			if(path_job.update_id < path.latest_update_id)
			{
				path.updatesInProgress -= 1;
				return;
			}


			current = frontier.Dequeue();

			// The goal was reached, stop searching
			if (current.location.pos == goal)
			{
				break;
			}
		
			float dist = Heuristic(current.location.pos, current.location.orientation, goal);

			// Keep track of the closest node so far
			if(dist < best_dist)
			{
				best_search = current;
				best_dist = dist;
			}


			// Get all viable neighbor nodes
			foreach (PathPointSticky next in Neighbors(current.location))
			{
				num_checks ++;

				// Calculate cost to move to new position
				float new_cost = next.orientation == 2 ? 1.0f : 1.25f; 
				new_cost += costSoFar[current.location];

				// Check if cost to move to new position is better than the previous cost to 
				// get to the old position
				if (!costSoFar.ContainsKey(next) || new_cost < costSoFar[next])
				{
					costSoFar[next] = new_cost;

					// Prioritize by heuristic (plus cost)
					dist = Heuristic(next.pos, next.orientation, goal);
					float priority = new_cost + dist;

					frontier.Enqueue(next, priority);
					cameFrom[next] = current.location;
				}
			}

			// Return closest path if we've found no path after a certain number of steps
			if(num_checks > 5000)
			{
				current = best_search;
				break;
			}
		}


		if (current.location.pos != goal)
		{
			current = best_search;
		}

		List<PathPointSticky> new_steps = new List<PathPointSticky>();
		PathPointSticky curr_pos = current.location;
		new_steps.Add(curr_pos);

		// Retrace the path back to find how the path was reached
		while(true)
		{
			curr_pos = cameFrom[curr_pos];
			new_steps.Add(curr_pos);

			// Stops on the first node at the start position, whatever its orientation.
			if(curr_pos.pos == start.pos)
			{ 
				break;
			}
		}

		new_steps.Reverse();
		lock (path.steps)
		{
			path.steps.Clear();
			path.steps.AddRange(new_steps);
			path.updatesInProgress -= 1;
			path.num_steps = path.steps.Count;
		}
	}
}
#endregion
