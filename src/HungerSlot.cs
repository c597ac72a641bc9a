/*
 * Holds the food currently being digested and how much of it remains, from 1 down to 0.
 */
using UnityEngine;

public class HungerSlot {
	
	public float amountLeft;
	public PlayerResource item;
	
	public void Clear() {
		
		amountLeft = 0f;
		item = null;
		
	}
	
}
