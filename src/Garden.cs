/*
 * Fills random garden points with random item prefabs once at Start, parenting each item to its
 * point with zero local offset and rotation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Garden : MonoBehaviour 
{
	public Transform[] gardenPoints;
	public GameObject[] gardenItems;
	public int minItems = 1;
	public int maxItems = 3;

	void Start()
	{
		// Integer Random.Range excludes maxItems, so defaults 1 and 3 give one or two attempts; a
		// repeated point skips its attempt without retrying.
		int numGardenItems = Random.Range(minItems, maxItems);
		List<int> points = new List<int>();
		for(int i=0; i<numGardenItems; i++)
		{
			int spawnIndex = Random.Range(0, gardenPoints.Length);
			if(points.Contains(spawnIndex))
				continue;

			int gardenIndex = Random.Range(0, gardenItems.Length);
			GameObject go = Object.Instantiate(gardenItems[gardenIndex]);
			go.transform.SetParent(gardenPoints[spawnIndex]);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localPosition = Vector3.zero;
			points.Add(spawnIndex);
		}
	}

}
