/*
 * Each frame sets the projectile spell's fire rate from its saved level: 6 shots per second at
 * level 1 or below, 10 above.
 */
using UnityEngine;

public class SeekersSpell : MonoBehaviour {

	public ProjectileSpell spell;

	private SaveLoad saveLoad;

	int levelOneROF = 6;
	int levelTwoROF = 10;

	void Awake(){
		saveLoad = SaveLoad.instance;
	}

	void Update () {
		int level = saveLoad.GetInt(SpellType.spellLevelKeys[3]);
		spell.shotsPerSecond = (level <= 1) ? levelOneROF : levelTwoROF;
	}
}
