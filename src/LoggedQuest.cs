using UnityEngine;

/// <summary>
/// Holds a single Quest value and whether it is done.
/// </summary>
public class LoggedQuest 
{
	public LoggedQuest(Quest q) 
	{
		quest = q;
	}

	public Quest quest;
	public bool done;
}
