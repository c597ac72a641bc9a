/*
 * Pairs a grid offset with an integer distance and orders such pairs by ascending distance.
 */
using UnityEngine;
using radium;

public struct SearchVoxel
{
	public int distance;
	public IntVec3 offset;

    public SearchVoxel(IntVec3 v, int d)
    {
        this.offset = v;
        this.distance = d;
    }

	public int CompareTo(SearchVoxel b)
	{
		if (this.distance < b.distance) return -1;
		if (this.distance > b.distance) return 1;
		return 0;
	}
}
