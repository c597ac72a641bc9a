/*
 * Represents one level as a node placed on a globe by latitude and longitude, with a world and
 * index and directed links to previous and next levels that form the map graph. AddEdge builds the
 * links, SetModel places a visual marker, and GetNextNode picks a neighbour from directional
 * input. GetLevelMessage reads the manager's current level to label the node.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelNode 
{
	public int world;		
	public int index;		
	public bool sidequest;		
	public float lat;
	public float lng;
	public bool canLaunch;
	public bool downstream;
	public bool visible;
	public GameObject model;
	public string modelName;

	private Transform grp;
	private GlobeManager manager;
	public List<LevelNode> prevNodes;
	public List<LevelNode> nextNodes;
	public List<GlobeLine> lines;

	public LevelNode(GlobeManager globe, float latitude, float longitude, bool side, int w, int i)
	{
		// A node starts not downstream, so a node that cannot launch reads Done until this is set.
		downstream = false;
		this.manager = globe;
		this.lat = latitude;
		this.lng = longitude;
		this.sidequest = side;
		this.world = w;
		this.index = i;

		this.nextNodes = new List<LevelNode>();
		this.prevNodes = new List<LevelNode>();
		this.lines = new List<GlobeLine>();
	}

	/// <summary>
	/// Creates a named group under parent and instantiates the prefab at height 4.75 as its child,
	/// then rotates the group by lat around X and lng around Y, carrying the model with it; the
	/// first and last worlds get full scale instead of 0.85.
	/// </summary>
	public void SetModel(Transform parent, GameObject prefab)
	{
		var tmp = new GameObject("wrl_" + world + "_lvl_" + index + "_a");
		this.grp = tmp.transform;
		this.grp.parent = parent;
		this.model = MonoBehaviour.Instantiate(prefab, new Vector3(0, 4.75f, 0), Quaternion.identity) as GameObject;
		this.modelName = "wrl_" + world + "_lvl_" + index + "_a";
		this.model.name = this.modelName;
		this.model.transform.parent = this.grp.transform;
		this.model.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
		this.model.AddComponent<SphereCollider>();
		if (world == GlobeManager.NUM_WORLDS - 1 || world == 0)
			this.model.transform.localScale = new Vector3(1f, 1f, 1f);
		this.grp.transform.Rotate(lat, lng, 0);
	}
	
	public LevelNode GetNextNode(bool forward, bool back, bool above, bool below)
	{
		if (forward)
		{
			if (nextNodes.Count == 0)
				return null;
			
			if (above)
			{
				for (int i = 0; i < nextNodes.Count; i++)
				{
					// A smaller latitude counts as above and a larger one as below; the first
					// match in list order wins.
					if (nextNodes[i].lat < this.lat)
						return nextNodes[i];
				}
			}
			
			if (below)
			{
				for (int i = 0; i < nextNodes.Count; i++)
				{
					if (nextNodes[i].lat > this.lat)
						return nextNodes[i];
				}	
			}
			
			// With no directional match, a same-latitude neighbour is preferred, then the first
			// one, so forward or back with a non-empty list always returns a node.
			for (int i = 0; i < nextNodes.Count; i++)
			{
				if (Mathf.Approximately(nextNodes[i].lat, this.lat))
					return nextNodes[i];
			}
			
			return nextNodes[0];
		}
		else if (back)
		{
			if (prevNodes.Count == 0)
				return null;
			
			if (above)
			{
				for (int i = 0; i < prevNodes.Count; i++)
				{
					if (prevNodes[i].lat < this.lat)
						return prevNodes[i];
				}
			}
			
			if (below)
			{		
				for (int i = 0; i < prevNodes.Count; i++)
				{
					if (prevNodes[i].lat > this.lat)
						return prevNodes[i];
				}	
			}
			
			for (int i = 0; i < prevNodes.Count; i++)
			{
				if (Mathf.Approximately(prevNodes[i].lat, this.lat))
					return prevNodes[i];
			}
			
			return prevNodes[0];
		}
		else
		{
			// With neither forward nor back set, only above or below moves, searching next nodes
			// before previous ones; otherwise the result is null.
			if (above)
			{
				for (int i = 0; i < nextNodes.Count; i++)
				{
					if (nextNodes[i].lat < this.lat)
						return nextNodes[i];
				}
				for (int i = 0; i < prevNodes.Count; i++)
				{
					if (prevNodes[i].lat < this.lat)
						return prevNodes[i];
				}
			}
			
			if (below)
			{
				for (int i = 0; i < nextNodes.Count; i++)
				{
					if (nextNodes[i].lat > this.lat)
						return nextNodes[i];
				}
				
				for (int i = 0; i < prevNodes.Count; i++)
				{
					if (prevNodes[i].lat > this.lat)
						return prevNodes[i];
				}
			}
		}

		return null;
	}
			
	public float DistanceToEnd()
	{
		// Folds longitude into 0 to 180 and measures the gap from 180: lng 300 gives 60 and then
		// 120, while lng 90 gives 90.
		return Mathf.Abs(180.0f - (this.lng > 180.0f ? Mathf.Abs(360.0f - this.lng) : this.lng));
	}
	
	public void AddEdge(LevelNode prev)
	{
		// A null prev adds nothing.
		if (prev == null)
			return;
		// Both directions are linked so that forward and back navigation each see the edge.
		prev.nextNodes.Add(this);
		this.prevNodes.Add(prev);
	}

	public string GetLevelName()
	{
		// world must lie within the range of Biome.Labels.
		return Biome.Labels[this.world];
	}
	
	public string GetLevelMessage()
	{
		// Compares index, not world, with the manager's current level.
		if (index == manager.currentLevel)
		{
			return "You are here";
		}
		else if (canLaunch)
		{
			if(world == 0) return "Your Home";
			else if(world == 2) return "The Dark Mother";
			else if(world == 4) return "Horik";
			else if(world == 6) return "The Spirit of Pazuzu";
			else if(world == 8) return "The Tower of Pain";
			else if(world == 9) return "The Prime Torment";
			return string.Empty;
		}
		else
		{
			// Nodes that cannot launch read Locked when downstream and Done otherwise.
			return this.downstream ? "Locked" : "Done";
		}
	}
}
