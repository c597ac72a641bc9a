/*
 * Runs path searches on one background thread. Callers convert world positions to voxels, bump the
 * path's update counters and put a PathJob on a locked queue. The worker takes one job at a time
 * and sends it to the ground, flying or sticky searcher, which write their results back into the
 * path. Because only this thread runs the searchers, their reused dictionaries and queues are not
 * shared between threads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using radium;

// Fast pathfinding using voxels


public class VoxelPathfinder 
{
	public static VoxelPathfinder instance;

	AStarSearchGround a_star_ground;
	AStarSearchSticky a_star_sticky;
	AStarSearchFlying a_star_flying;

	TerrainManager terrain;

	Queue<PathJob> pathQueue;
	Thread thread;


	// --------------------------------------
	// Constructor


	public VoxelPathfinder(TerrainManager in_terrain)
	{
		instance = this;
		terrain = in_terrain;

		pathQueue = new Queue<PathJob>(20);
		a_star_ground = new AStarSearchGround(terrain);
		a_star_sticky = new AStarSearchSticky(terrain);
		a_star_flying = new AStarSearchFlying(terrain);

		thread = new Thread(PathfindingWorkerThread);
		thread.Start();
	}


	// --------------------------------------
	// Thread


	void PathfindingWorkerThread()
	{
		try 
		{
			while(!terrain.stopThreads)
			{
				PathJob job = null;

				// Get job from queue
				lock(pathQueue)
				{
					if(pathQueue.Count > 0)
					{
						job = pathQueue.Dequeue();
					}
				}
					
				if(job != null)
				{
					// Run A* calculations
					if(job.path != null)
					{
						// Every surface type other than FLAT goes to the flying search.
						if(job.path.settings.pathSurface == PathSettings.PathSurface.FLAT)
						{
							a_star_ground.CalculatePath(job);
						}
						else
						{
							a_star_flying.CalculatePath(job);
						}
					}
					else if(job.path_sticky != null)
					{
						a_star_sticky.CalculatePath(job);
					}
				}
				else
				{
					Thread.Sleep(10);
				}
			}
		}
		catch(System.Exception e)
		{
			// Any exception ends the worker loop; it is logged and the thread is not restarted.
			Debug.Log(e.ToString());
		}
	}
		

	// --------------------------------------
	// Pathfinding


	void AddPathToQueue(VoxelPathFlat path)
	{
		// The searcher decrements updatesInProgress when it finishes or aborts, and the new
		// latest_update_id makes earlier queued jobs for this path stop early.
		path.updatesInProgress += 1;
		path.latest_update_id += 1;

		lock(pathQueue)
		{
			pathQueue.Enqueue(new PathJob(path, path.latest_update_id));
		}
	}

	void AddPathToQueue(VoxelPathSticky path)
	{
		path.updatesInProgress += 1;
		path.latest_update_id += 1;

		lock(pathQueue)
		{
			pathQueue.Enqueue(new PathJob(path, path.latest_update_id));
		}
	}


	public void QueuePathFromStartToEnd(VoxelPathFlat path, Vector3 start, Vector3 end)
	{
		path.start = terrain.WorldSpaceToWorldVoxel(start);
		path.goal = terrain.WorldSpaceToWorldVoxel(end);

		AddPathToQueue(path);
	}


	public void QueuePathFromStartToEnd(VoxelPathSticky path, IntVec3 start, byte orientation, Vector3 end)
	{
		// The sticky start is taken as a voxel and face directly, with no world-space conversion.
		path.start = new PathPointSticky(start, orientation);
		path.goal = terrain.WorldSpaceToWorldVoxel(end);
			
		AddPathToQueue(path);
	}
}
