using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using radium;
  

public class AStarSearchFlying 
{
	public Dictionary<IntVec3, IntVec3> cameFrom;
	public Dictionary<IntVec3, int> costSoFar;

	int min_passable_height;
	FrontierQueue frontier;
	TerrainManager terrain;
	IntVec3 block;
	VoxelPathFlat path;
	/// <summary>
	/// All 27 offsets of a 3x3x3 cube, including the zero offset, so diagonal moves cost the same 1
	/// as straight ones.
	/// </summary>
	IntVec3[] neighborCoords = new IntVec3[27];
		

	public AStarSearchFlying(TerrainManager t)
	{
		terrain = t;
		cameFrom = new Dictionary<IntVec3, IntVec3>();
		costSoFar = new Dictionary<IntVec3, int>();
		frontier = new FrontierQueue();

		IntVec3 v;

		v = new IntVec3();
		int i = 0;
		for (v.x = -1; v.x <= 1; v.x++)
		{
			for (v.y = -1; v.y <= 1; v.y++)
			{
				for (v.z = -1; v.z <= 1; v.z++)
				{
					neighborCoords[i] = v;
					i++;
				}
			}
		}
	}


	public static int Heuristic(IntVec3 a, IntVec3 b)
	{
		// Manhattan distance over all three axes while diagonal steps cost 1, so it can
		// overestimate and return routes that are not the shortest.
		return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.z - b.z) + Mathf.Abs(a.y - b.y);
	}


	/// <summary>
	/// Unlike the ground check, no support is required below; only the altitude range and the
	/// collision offsets matter.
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

		for(int i = 0; i < path.settings.collision.Length; i++)
		{
			block = pos  + path.settings.collision[i];

			if(terrain.GetWorldVoxel(block) > 0)
			{
				return false;
			}
		}

		return true;
	}


	public IEnumerable<IntVec3> Neighbors(IntVec3 pos)
	{
		for(int i = 0; i < neighborCoords.Length; i++)
		{
			IntVec3 next = pos + neighborCoords[i];

			if(Passable(next))
			{
				yield return next;
			}
		}
	}


	public void CalculatePath(PathJob path_job)
	{
		path = path_job.path;

		IntVec3 start  = path.start;
		IntVec3 goal = path.goal;

		// Get the empty air block closest to the goal
		goal = terrain.FindClosestAirBlock(goal, 20);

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
