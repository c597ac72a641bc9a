using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using radium;


public struct AStarFlatNode
{
	public IntVec3 position;
	public int priority;

	public AStarFlatNode(IntVec3 pos, int p)
	{
		position = pos;
		priority = p;
	}
}


/// <summary>
/// Unsorted list: Dequeue scans every element, so each pop costs O(n). Ties go to the
/// earliest-added node because only a strictly lower priority replaces the best.
/// </summary>
public class FrontierQueue
{
	List<AStarFlatNode> elements = new List<AStarFlatNode>();

	public FrontierQueue(){}

	public int Count
	{
		get { return elements.Count; }
	}

	public void Enqueue(IntVec3 pos, int priority)
	{
		elements.Add(new AStarFlatNode(pos, priority));
	}

	/// <summary>
	/// Throws on an empty queue; callers check Count first.
	/// </summary>
	public AStarFlatNode Dequeue()
	{
		int bestIndex = 0;

		for (int i = 0; i < elements.Count; i++)
		{
			if (elements[i].priority < elements[bestIndex].priority)
			{
				bestIndex = i;
			}
		}

		AStarFlatNode bestItem = elements[bestIndex];
		elements.RemoveAt(bestIndex);
		return bestItem;
	}

	public void Clear()
	{
		elements.Clear();
	}
}
  

public class AStarSearchGround 
{
	/// <summary>
	/// Includes the zero offset, so combined with LEVELS the walker can step straight up or down
	/// one block in place.
	/// </summary>
	public static readonly IntVec3[] DIRS = new IntVec3[]
	{
		new IntVec3(-1, 0, 0),
		new IntVec3( 1, 0, 0),
		new IntVec3( 0, 0, 0),
		new IntVec3( 0, 0,-1),
		new IntVec3( 0, 0, 1)
	};
		
	/// <summary>
	/// Lets a step climb or drop at most one block.
	/// </summary>
	public static readonly int[] LEVELS = new int[]
	{
		0, 
		1, 
		-1 
	};
		
	public Dictionary<IntVec3, IntVec3> cameFrom;
	public Dictionary<IntVec3, int> costSoFar;

	int min_passable_height;
	FrontierQueue frontier;
	TerrainManager terrain;
	IntVec3 block;
	VoxelPathFlat path;
		

	public AStarSearchGround(TerrainManager t)
	{
		terrain = t;
		cameFrom = new Dictionary<IntVec3, IntVec3>();
		costSoFar = new Dictionary<IntVec3, int>();
		frontier = new FrontierQueue();
	}


	public static int Heuristic(IntVec3 a, IntVec3 b)
	{
		return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.z - b.z);
	}


	/// <summary>
	/// A cell is walkable only if it lies within the altitude range, stands on a solid block below,
	/// and every collision offset is empty.
	/// </summary>
	public bool Passable(IntVec3 pos)
	{
		block = default(IntVec3);

		if(pos.y < path.settings.minAltitude){
			return false;
		}

		if(pos.y > path.settings.maxAltitude){
			return false;
		}

		block.Set(pos.x, pos.y - 1, pos.z);
		bool below_solid = terrain.GetWorldVoxel(block) > 0;
		if(!below_solid){
			return false;
		}

		for(int i = 0; i < path.settings.collision.Length; i++)
		{
			block = pos + path.settings.collision[i];
			below_solid = terrain.GetWorldVoxel(block) > 0;

			if(below_solid){
				return false;
			}
		}

		return true;
	}


	public IEnumerable<IntVec3> Neighbors(IntVec3 pos)
	{
		foreach (int lvl in LEVELS)
		{
			foreach (IntVec3 dir in DIRS)
			{
				IntVec3 next = pos + dir;
				next.y += lvl;
				if (Passable(next))
				{
					yield return next;
				}
			}
		}
	}


	/// <summary>
	/// Runs on the worker thread and writes path.steps directly, so readers may see it mid-update
	/// while updatesInProgress is above zero.
	/// </summary>
	public void CalculatePath(PathJob path_job)
	{
		path = path_job.path;

		IntVec3 start  = path.start;
		IntVec3 goal = path.goal;

		// Get the top empty block closest to the goal
		goal = terrain.FindClosestTopBlock(goal, 20);

		cameFrom.Clear();
		costSoFar.Clear();
		frontier.Clear();

		int num_checks = 0;

		// Beginning data for A*
		frontier.Enqueue(start, 0);
		cameFrom[start] = start;
		costSoFar[start] = 0;

		AStarFlatNode current = new AStarFlatNode(start, 0);
		AStarFlatNode best_search = current;
		int best_dist = int.MaxValue;

		// Search through nodes starting from start position
		while (frontier.Count > 0)
		{
			// A newer request for the same path supersedes this one; the in-progress count is
			// released without touching steps.
			if(path_job.update_id < path.latest_update_id)
			{
				path.updatesInProgress -= 1;
				return;
			}


			current = frontier.Dequeue();

			// The goal was reached, stop searching
			if (current.position == goal)
			{
				break;
			}

			int dist = Heuristic(current.position, goal);

			// Keep track of the closest node so far
			if(dist < best_dist)
			{
				best_search = current;
				best_dist = dist;
			}


			foreach (IntVec3 next in Neighbors(current.position))
			{
				num_checks ++;

				// Calculate cost to move to new position
				int new_cost = costSoFar[current.position] + 1;

				// The new cost is better than the previous cost to get to the old position
				if (!costSoFar.ContainsKey(next) || new_cost < costSoFar[next])
				{
					costSoFar[next] = new_cost;

					// Prioritize by heuristic (plus cost)
					int priority = new_cost + Heuristic(next, goal);
					frontier.Enqueue(next, priority);
					cameFrom[next] = current.position;
				}
			}

			// Return closest path if we've found no path after a certain number of steps
			if(num_checks > 5000)
			{
				current = best_search;
				break;
			}
		}
			
		// Without reaching the goal, the path leads to the closest node found.
		if (current.position != goal)
		{
			current = best_search;
		}
		path.steps.Clear();
		IntVec3 curr = current.position;
		path.steps.Add(curr);

		// Retrace the path back to find how the path was reached
		while(true)
		{
			// Every node on the chain was given a cameFrom entry and start maps to itself, so this
			// loop ends at start. When current is start, steps holds start twice.
			curr = cameFrom[curr];
			path.steps.Add(curr);

			if(curr == start)
			{ 
				break;
			}
		}

		path.steps.Reverse();
		path.updatesInProgress -= 1;
		path.num_steps = path.steps.Count;
	}
}



/// <summary>
/// Positions are voxel indices; accessors scale by voxel_size and add half_voxel to reach the voxel
/// centre.
/// </summary>
public class VoxelPathFlat : VoxelPathBase
{
	public IntVec3 start;
	public IntVec3 goal;
	public List<IntVec3> steps;


	// -------------------------
	// Constructor


	public VoxelPathFlat(PathSettings s)
		: base(s)
	{
		steps = new List<IntVec3>(50);
	}


	// -------------------------
	// Accessors


	static Vector3 up_vec = Vector3.up;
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
		// normal points up away from the surface, assume this for now

		int num_steps = steps.Count;

		// Calculate fractional interpolation factor
		int index = Mathf.FloorToInt(dist);

		float frac = dist - index;

		// Needs at least two steps; past the end it clamps to the final segment with frac 1 and
		// reports atEnd.
		if(index >= num_steps - 1){
			index = num_steps-2;
			frac = 1.0f;
			atEnd = true;
		}
		else atEnd = false;

		Vector3 prev = steps[Mathf.Max(index-1,0)].AsVector3();
		Vector3 curr = steps[index].AsVector3();
		Vector3 next = steps[index+1].AsVector3();
		Vector3 fwrd = steps[Mathf.Min(index+2, num_steps-1)].AsVector3();

		// Central-difference tangents at both segment ends, blended by frac, so the heading turns
		// smoothly across steps.
		Vector3 tan1 = (curr - prev + (next - curr)).normalized;
		Vector3 tan2 = (next - curr + (fwrd - next)).normalized;
		tangent = Vector3.Lerp(tan1, tan2, frac);

		normal = up_vec;
		// Orientation 2 is the +y face in the sticky table, matching the fixed up normal.
		orientation = 2;
		block = steps[index];

		return Vector3.Lerp(curr, next, frac) * voxel_size + half_voxel;
	}


	public override Vector3 GetStartPosition()
	{
		return start.AsVector3() * voxel_size + half_voxel;
	}


	public override Vector3 GetPosition(int step)
	{
		return steps[step].AsVector3() * voxel_size + half_voxel;
	}
}
