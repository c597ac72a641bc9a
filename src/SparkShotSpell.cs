/*
 * Each frame the saved level picks fire rate and ammo per shot: 5 and 10 at level 1 or below, else
 * 7 and 0.
 */
using UnityEngine;

public class SparkShotSpell : MonoBehaviour {

	public ProjectileSpell spell;

	private SaveLoad saveLoad;

	int levelOneROF = 5;
	int levelTwoROF = 7;

	void Awake(){
		saveLoad = SaveLoad.instance;
	}

	void Update () {
		int level = saveLoad.GetInt(SpellType.spellLevelKeys[0]);
		spell.shotsPerSecond = (level <= 1) ? levelOneROF : levelTwoROF;
		spell.ammoPerShot = (level <= 1) ? 10 : 0;
	}
}
