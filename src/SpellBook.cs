/*
 * Drives the spell book screen. SpellType wraps one of nine spells and answers questions about it
 * from saved data and the inventory; WandIcon greys out a wand image when the wand isn't held;
 * SpellBook displays the chosen spell and runs the gem-assignment flow. A spell's level is the
 * count of imbued gems assigned to it, stored through SaveLoad under its key in spellLevelKeys,
 * and upgrades stop at 2. Spells form three schools of three, each gated by a wand and by the
 * previous spell in its school. Upgrading goes through AskUpgradeSpell, then UpgradeSpell, which
 * spends a gem, raises the saved level and closes the confirmation.
 */
using UnityEngine;

[System.Serializable]
public struct SpellType {
    public MagicType magicType;
    public Spell spell;
    
    public static Color EARTH_COLOR = new Color(0.35f, 0.93f, 0.3f);
    public static Color FIRE_COLOR = new Color(1.0f, 0.35f, 0.11f);
    public static Color ENERGY_COLOR = new Color(0.4f, 0.67f, 1.0f);

    /// <summary>
    /// Both arrays are indexed by (int)spell, so entry i of each must belong to the same spell as
    /// enum value i.
    /// </summary>
    public static string[] names = { "Spark Shot", "Zap", "Bolt", "Seekers", "Swarm", "Block Shot", "Scorch", "Inferno", "Flame Burst" };
    public static string[] spellLevelKeys = { "spark_shot_level", "zap_level", "bolt_level", "seekers_level", "swarm_level", "block_shot_level", "scorch_level", "inferno_level", "flame_burst_level" };

    /// <summary>
    /// Indices 0 to 2 are energy, 3 to 5 earth, and 6 and up fire; for example, 4 gives EARTH.
    /// </summary>
    public SpellType(int index) {
        spell = (Spell)index;

        if (index < 3)
            magicType = MagicType.ENERGY;
        else if (index < 6)
            magicType = MagicType.EARTH;
        else
            magicType = MagicType.FIRE;
    }

    /// <summary>
    /// Locked unless the school's wand is held and the previous spell in the school has a level
    /// above 0.
    /// </summary>
    public bool IsLocked() {
        return !(HaveWandForSpell() && PreviousSpellUnlocked());
    }

    /// <summary>
    /// Requires all three conditions: the spell is unlocked, it has fewer than two gems, and at
    /// least one imbued gem of the school's color is in stock.
    /// </summary>
    public bool CanUpgradeSpell() {
        if (IsLocked())
            return false;

        if (NumGemsInSpell() >= 2) // Max gems in spell
            return false;

        if (ImbuedGemsAvailable() <= 0)
            return false;

        return true;
    }

    public bool PreviousSpellUnlocked() {
        int index = (int)spell;

        // The first spell of each school (indices 0, 3 and 6) has no predecessor; otherwise the
        // previous index's key is read, so index 4 reads seekers_level.
        if (index % 3 == 0) {
            return true;
        } else {
            int prevLevel = SaveLoad.instance.GetInt(spellLevelKeys[index - 1]);
            return prevLevel > 0; // previous spell is unlocked if it's level is > 0
        }
    }

    public bool HaveWandForSpell() {
        bool haveWand = false;

        // Energy spells need no wand; earth and fire read saved flags.
        if (magicType == MagicType.ENERGY) {
            haveWand = true;
        } else if (magicType == MagicType.EARTH) {
            haveWand = SaveLoad.instance.GetAsBool("vital_twig");
        } else if (magicType == MagicType.FIRE) {
            haveWand = SaveLoad.instance.GetAsBool("charred_switch");
        }

        return haveWand;
    }

    public int NumGemsInSpell() {
        return SaveLoad.instance.GetInt(spellLevelKeys[(int)spell]);
    }

    public bool HaveSpell() {
        int level = NumGemsInSpell();

        return level > 0;
    }

    /// <summary>
    /// Earth takes imbued emeralds, fire rubies and energy diamonds, the same mapping used by
    /// AddGem and GemNeededName.
    /// </summary>
    public int ImbuedGemsAvailable() {
        int imbued = 0;

        if (magicType == MagicType.EARTH) {
            imbued = LocalPlayerRegistry.instance.inventory.GetResourceAmount(Collectables.IMBUED_EMERALD);
        } else if (magicType == MagicType.FIRE) {
            imbued = LocalPlayerRegistry.instance.inventory.GetResourceAmount(Collectables.IMBUED_RUBY);
        } else if (magicType == MagicType.ENERGY) {
            imbued = LocalPlayerRegistry.instance.inventory.GetResourceAmount(Collectables.IMBUED_DIAMOND);
        }

        return imbued;
    }

    /// <summary>
    /// The level increment does not depend on the consume call's outcome, so callers gate this with
    /// CanUpgradeSpell, as AskUpgradeSpell does.
    /// </summary>
    public void AddGem() {
        if (magicType == MagicType.EARTH) {
            LocalPlayerRegistry.instance.inventory.ConsumeResourceIfEnough(Collectables.IMBUED_EMERALD, 1);
        } else if (magicType == MagicType.FIRE) {
            LocalPlayerRegistry.instance.inventory.ConsumeResourceIfEnough(Collectables.IMBUED_RUBY, 1);
        } else if (magicType == MagicType.ENERGY) {
            LocalPlayerRegistry.instance.inventory.ConsumeResourceIfEnough(Collectables.IMBUED_DIAMOND, 1);
        }

        HUDNotifications.instance.AddMessage("I assigned my " + GemNeededName() + " to " + SpellName() + "!", true);
        SaveLoad.instance.AddToInt(spellLevelKeys[(int)spell], 1);
    }

    /// <summary>
    /// Only levels 1 and 2 have numerals; 0 and any other level return an empty string.
    /// </summary>
    public string GetLevelRomanNumeral() {
        int level = NumGemsInSpell();

        if (level == 0)
            return string.Empty;
        else if (level == 1)
            return "I";
        else if (level == 2)
            return "II";
        
        return string.Empty;
    }

    /// <summary>
    /// Fixed text per spell; any unmatched value returns an empty string.
    /// </summary>
    public string GetDescription() {

        switch (spell) {
            case Spell.SPARK_SHOT:
                string desc = "Let loose a small burst of energy. Low rate of fire, low damage.";

                return desc;

            case Spell.ZAP:
                desc = "Unleash a massive burst of energy. Depletes entire mana pool.";

                return desc;

            case Spell.BOLT:
                desc = "Spawn protective bolt of energy that follows player.";

                return desc;

            case Spell.SEEKERS:
                desc = "Launch clumps of earth that seek your targets and shred them.";

                return desc;

            case Spell.SWARM:
                desc = "Summon forth a swarm of wasps to protect you.";

                return desc;

            case Spell.BLOCK_SHOT:
                desc = "Grab blocks of earth and launch them at your foes.";

                return desc;

            case Spell.SCORCH:
                desc = "Cast a stream of crackling flames that flow through the earth.";

                return desc;

            case Spell.INFERNO:
                desc = "Spawn a stationary ball of fire that spits flames at your foes.";

                return desc;

            case Spell.FLAME_BURST:
                desc = "Charge a burst of flaming energy that explodes on contact.";

                return desc;

        }

        return string.Empty;
    }

    /// <summary>
    /// Appends the plain number rather than the numeral, so a level 2 Zap shows "Zap 2".
    /// </summary>
    public string SpellNameWithLevel() {
        if (NumGemsInSpell() > 0)
            return SpellName() + " " + GemLevelAsString();
        else
            return SpellName();
    }

    public string SpellName() {
        return names[(int)spell];
    }

    /// <summary>
    /// The level the next gem would give: at level 1 this returns "2".
    /// </summary>
    public string GetNextLevelAsString() {
        return (NumGemsInSpell() + 1).ToString();
    }

    public string GemLevelAsString() {
        return NumGemsInSpell().ToString();
    }

    /// <summary>
    /// Anything that is not earth or fire falls through to the energy answer; GetMagicSchool and
    /// GetMagicSchoolColor use the same fall-through.
    /// </summary>
    public string GemNeededName() {
        if (magicType == MagicType.EARTH)
            return "Imbued Emerald";
        else if (magicType == MagicType.FIRE)
            return "Imbued Ruby";

        return "Imbued Diamond";
    }

    public string GetMagicSchool() {
        if (magicType == MagicType.EARTH)
            return "Elemental Earth";
        else if (magicType == MagicType.FIRE)
            return "Pyromancy";

        return "Raw";
    }

    public Color GetMagicSchoolColor() {
        if (magicType == MagicType.EARTH)
            return EARTH_COLOR;
        else if (magicType == MagicType.FIRE)
            return FIRE_COLOR;

        return ENERGY_COLOR;
    }

    /// <summary>
    /// SpellBook shows this only once the spell has at least one gem.
    /// </summary>
    public string GetLevel2Description() {
        string desc = string.Empty;
        switch (spell) {
            case Spell.SPARK_SHOT:
                desc += "Rapid fire. Use while levitating!";
                return desc;

            case Spell.ZAP:
                desc += "Halves the time between zaps.";
                return desc;

            case Spell.BOLT:
                desc += "Spawns up to 3 bolts at a time.";
                return desc;

            case Spell.SEEKERS:
                desc += "Extreme rapid-fire.";
                return desc;

            case Spell.SWARM:
                desc += "Summon 2x as many Wasps.";
                return desc;

            case Spell.BLOCK_SHOT:
                desc += "Blocks fly faster and splash acid on contact.";
                return desc;

            case Spell.SCORCH:
                desc += "Shoots hot sparks outwards across the ground.";
                return desc;

            case Spell.INFERNO:
                desc += "Inferno lasts longer and shoots faster.";
                return desc;

            case Spell.FLAME_BURST:
                desc += "Faster projectile with more damage and a larger crater.";
                return desc;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the first blocking reason, checked in order: previous spell, wand, maximum level,
    /// missing gem, then the unlock or upgrade prompt. Energy spells always pass the wand check, so
    /// they need no wand text. For example, Zap at level 1 with a diamond available reads "upgrade
    /// Zap to level 2".
    /// </summary>
    public string GetInstructions() {
        if (!PreviousSpellUnlocked())
            return "Must unlock previous spell.";

        if (!HaveWandForSpell()) {
            if (magicType == MagicType.EARTH)
                return "Spell requires Vital Twig wand.";
            else if (magicType == MagicType.FIRE)
                return "Spell requires Charred Switch wand.";
        }

        if (NumGemsInSpell() == 2) // Max gems in spell
            return "Spell at Maximum Level.";

        if (ImbuedGemsAvailable() <= 0) {
            return "Requires an " + GemNeededName() + ".";
        }

        if (NumGemsInSpell() == 0)
            return "Press A/Enter to unlock " + SpellName() + " level 1.";

        return "Press A/Enter to upgrade " + SpellName() + " to level " + GetNextLevelAsString() + ".";
    }
}

[System.Serializable]
public class WandIcon {
    public Collectables wandType;
    public Sprite colorIcon, greyIcon;
    public UnityEngine.UI.Image image;

    Color greyedOut = new Color(1, 1, 1, 0.5f);

    /// <summary>
    /// Shows the color sprite when at least one wandType item is in the inventory; otherwise shows
    /// the grey sprite at half alpha.
    /// </summary>
    public void SetIcon() {
        if (LocalPlayerRegistry.instance.inventory.GetResourceAmount(wandType) > 0) {
            image.sprite = colorIcon;
            image.color = Color.white;
        } else {
            image.sprite = greyIcon;
            image.color = greyedOut;
        }
    }

}

/// <summary>
/// selectedSpell keeps the last spell shown or asked about, so UpgradeSpell can act on it without a
/// parameter.
/// </summary>
public class SpellBook : MonoBehaviour {

    public ArgonSelectionManager selectionManager;

    // Description
    public TMPro.TextMeshProUGUI spellNameText;
    public TMPro.TextMeshProUGUI descriptionText;
    public TMPro.TextMeshProUGUI magicSchoolText;
    public TMPro.TextMeshProUGUI level2Text;
    public TMPro.TextMeshProUGUI instructionsText;
    Color actionColor = new Color(0.556f, 0.894f, 0.047f);

    // Wand Status
    [Header("Wand Status")]
    public WandIcon radiantStalk;
    public WandIcon vitalTwig;
    public WandIcon charredSwitch;

    // Spell Upgrade
    [Header("Spell Upgrade")]
    public GameObject tabsPanel;
    public GameObject mainSpellPanel;
    public GameObject confirmSpellAssignmentPanel;

    public ArgonSelectable confirmSpellSelectable;
    public TMPro.TextMeshProUGUI confirmSpellText;

    public AudioClip firstGemClip;
    public AudioClip secondGemClip;
    public AudioClip disabledClip;
    public AudioClip confirmClip;

    float gemUpgradeVol = 1.0f;
    AudioSource source;

    SpellType selectedSpell;

    /// <summary>
    /// The screen always opens on the main panel with the confirmation hidden.
    /// </summary>
    void Awake() {
        source = SoundUtils.AddAudioSource(gameObject, false);

        mainSpellPanel.SetActive(true);
        confirmSpellAssignmentPanel.SetActive(false);
    }

    /// <summary>
    /// Icons refresh on every enable, so wands gained while the book was closed show up.
    /// </summary>
    public void OnEnable () {
        radiantStalk.SetIcon();
        vitalTwig.SetIcon();
        charredSwitch.SetIcon();
    }

    /// <summary>
    /// There are three display states: owned spells show their level and level 2 text, reachable
    /// but unowned ones show their name and description, and all others hide both. The school is
    /// always shown. Instructions use actionColor when the spell can be upgraded and red otherwise.
    /// </summary>
    public void SetSelectedSpell(SpellType spell) {
        selectedSpell = spell;

        if (spell.HaveSpell()) {
            spellNameText.text = spell.SpellNameWithLevel();
            magicSchoolText.text = spell.GetMagicSchool();
            magicSchoolText.color = spell.GetMagicSchoolColor();
            level2Text.text = spell.GetLevel2Description();
            descriptionText.text = spell.GetDescription();
        } else if (spell.PreviousSpellUnlocked()) {
            spellNameText.text = spell.SpellName();
            magicSchoolText.text = spell.GetMagicSchool();
            magicSchoolText.color = spell.GetMagicSchoolColor();
            level2Text.text = "Unlock spell to see upgrade.";
            descriptionText.text = spell.GetDescription();
        } else {
            spellNameText.text = "Unknown Spell";
            magicSchoolText.text = spell.GetMagicSchool();
            magicSchoolText.color = spell.GetMagicSchoolColor();
            level2Text.text = "Unlock spell to see upgrade.";
            descriptionText.text = "Spell currently locked.";
        }

        instructionsText.text = spell.GetInstructions();
        instructionsText.color = (spell.CanUpgradeSpell() ? actionColor : Color.red);

    }

    /// <summary>
    /// A spell that can't be upgraded only plays disabledClip. Otherwise the tabs and main panel
    /// hide, the confirmation opens, and its selectable is pushed; ExitUpgradeSpellConfirmation
    /// pops it, so the two calls must pair.
    /// </summary>
    public void AskUpgradeSpell(SpellType spell) {
        if (!spell.CanUpgradeSpell()) {
            source.PlayOneShot(disabledClip, 1.0f);
            return;
        }

        source.PlayOneShot(confirmClip, 1.0f);

        selectedSpell = spell;

        tabsPanel.SetActive(false);
        mainSpellPanel.SetActive(false);
        confirmSpellAssignmentPanel.SetActive(true);

        selectionManager.PushSelectionOntoStack(confirmSpellSelectable);

        confirmSpellText.text = "Assign an " + spell.GemNeededName() + " to " + spell.SpellName() + " Spell?";
    }

    public void ExitUpgradeSpellConfirmation() {
        confirmSpellAssignmentPanel.SetActive(false);
        tabsPanel.SetActive(true);
        mainSpellPanel.SetActive(true);

        selectionManager.PopSelectionStack();
    }

    /// <summary>
    /// The clip is picked from the level before AddGem raises it: 0 plays firstGemClip, 1 plays
    /// secondGemClip, and any other level plays nothing.
    /// </summary>
    public void UpgradeSpell() {
        if (selectedSpell.NumGemsInSpell() == 0)
            source.PlayOneShot(firstGemClip, gemUpgradeVol);
        else if (selectedSpell.NumGemsInSpell() == 1)
            source.PlayOneShot(secondGemClip, gemUpgradeVol);
                
        // Does not recheck CanUpgradeSpell; it relies on AskUpgradeSpell having done so for
        // selectedSpell.
        selectedSpell.AddGem();
        ExitUpgradeSpellConfirmation();
    }
}
