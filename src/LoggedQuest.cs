using UnityEngine;

/// <summary>
/// Holds a single Quest value.
/// </summary>
public class LoggedQuest 
{
	public LoggedQuest(Quest q) 
	{
		quest = q;
	}

	public Quest quest;
}
