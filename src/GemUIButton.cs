/*
 * Shows the count of one gem type as a text label that pulses while highlighted, and when clicked
 * fills a two-button options panel with the actions that fit the gem's tier. Start caches the
 * label's font size and color, takes the first two GemOptionButton children under gemOptions, and
 * seeds the animated number from the inventory, which Update then keeps current every frame.
 * OnClick and OnSelect set highlighted so Update oscillates the font size, while OnDeselect clears
 * it and resets deselectTime so Update eases size, color and anim speed back. Both disabling and
 * deselecting hide the options panel.
 */
using UnityEngine;

public class GemUIButton : MonoBehaviour {
	public Collectables gemType;
    public Transform gemOptions;
    GemOptionButton optionsA, optionsB;
    ArgonSelectable selectOnClick;
    public ProceduralAnim anim;
	TMPro.TextMeshProUGUI text;
	
	[HideInInspector] public bool highlighted;
	
	public Color color = new Color (1, 0.682f, 0);
	Color origColor = Color.white;
    float sizeRestoreRate = 0.25f; // 0.25s to go back to original size
    float speed = 17.0f;
	float mag = 2;
	float origSize;
	float lastSize;
	float deselectTime;

    AnimatedNumerals animatedNumerals;

    void Start() {
		text = GetComponent<TMPro.TextMeshProUGUI>();
		origSize = text.fontSize;
		lastSize = origSize;

		origColor = text.color;

        // Turns the duration into a rate: 0.25 becomes 4 per second, so deselectTime in Update
        // climbs from 0 to 1 in a quarter second.
        sizeRestoreRate = 1.0f / sizeRestoreRate;

        // Passing true includes inactive children, so the buttons are found even while the panel
        // is hidden; at least two are needed or the indexing below throws.
        GemOptionButton[] options = gemOptions.GetComponentsInChildren<GemOptionButton>(true);
        optionsA = options[0];
        optionsB = options[1];

        // OnClick pushes this first option onto the selection stack, moving focus into the panel.
        selectOnClick = optionsA.gameObject.GetComponent<ArgonSelectable>();

        animatedNumerals = GetComponent<AnimatedNumerals>();

        if (LocalPlayerRegistry.instance.inventory != null)
            animatedNumerals.SetValue(LocalPlayerRegistry.instance.inventory.GetResourceAmount(gemType));
    }

    void OnDisable() {
        gemOptions.gameObject.SetActive(false);
    }

    void Update () {
        if (LocalPlayerRegistry.instance.inventory != null) 
            animatedNumerals.UpdateValue(LocalPlayerRegistry.instance.inventory.GetResourceAmount(gemType));

		if (highlighted) {
			// With mag 2 the size swings between origSize - 2 and origSize + 2; speed 17 rad/s
			// gives a period of about 0.37 s. Real time keeps it pulsing when the time scale is
			// zero.
			text.fontSize = Mathf.Sin(Time.realtimeSinceStartup * speed) * mag + origSize;
			// Remembered so the ease-out starts from whatever size the pulse had reached instead
			// of jumping.
			lastSize = text.fontSize;

			text.color = color;
		} else {
			// deselectTime is 0 before any deselect, so this ease also runs for the first quarter
			// second after Start; once it passes 1 the label stays at its restored values.
			if (deselectTime < 1) {
				deselectTime += Time.deltaTime * sizeRestoreRate;
				text.fontSize = Mathf.Lerp(lastSize, origSize, deselectTime);
				text.color = Color.Lerp(color,  origColor, deselectTime);
                // Lerping from the current speed with a growing t makes the speed fall faster than
                // linearly, reaching 0 when t hits 1.
                anim.speed = Mathf.Lerp(anim.speed, 0, deselectTime);
			}
		}
	}

	public void OnClick() {
        ArgonSelectable argonSelectable = GetComponent<ArgonSelectable>();
        argonSelectable.manager.PushSelectionOntoStack(selectOnClick);

        optionsA.gemType = gemType;
        optionsB.gemType = gemType;

        GemCrafting gemCrafting = GemCrafting.instance;

        // Shards can be merged or crushed, plain gems imbued or crushed, and imbued gems applied
        // or crushed; any other type leaves both options with whatever they held before.
        if (gemType == Collectables.EMERALD_SHARD || gemType == Collectables.RUBY_SHARD || gemType == Collectables.DIAMOND_SHARD) {
            optionsA.option = GemOption.MERGE;
            optionsA.instructions = "Combine " + gemCrafting.shardsPerGem + " To Make Gem";

            optionsB.option = GemOption.CRUSH;
            optionsB.instructions = "Crush Into " + gemCrafting.dustFromShard + " Spirit Dust";

        } else if (gemType == Collectables.EMERALD || gemType == Collectables.RUBY || gemType == Collectables.DIAMOND) {
            optionsA.option = GemOption.IMBUE;
            optionsA.instructions = "Imbue with " + gemCrafting.dustCostToImbue + " Spirit Dust";

            optionsB.option = GemOption.CRUSH;
            optionsB.instructions = "Crush Into " + gemCrafting.dustFromGem + " Spirit Dust";
        } else if (gemType == Collectables.IMBUED_EMERALD || gemType == Collectables.IMBUED_RUBY || gemType == Collectables.IMBUED_DIAMOND) {
            optionsA.option = GemOption.APPLY;
            optionsA.instructions = "Apply to Spell Slot";

            optionsB.option = GemOption.CRUSH;
            optionsB.instructions = "Crush Into " + gemCrafting.dustFromImbued + " Spirit Dust";
        }

        gemOptions.gameObject.SetActive(true);

        highlighted = true;
        anim.speed = 400;
    }

    public void OnSelect() {
        highlighted = true;
        anim.speed = 400;
    }

    public void OnDeselect() {
        highlighted = false;
        // Restarts the ease-out in Update, beginning from lastSize.
        deselectTime = 0;
        gemOptions.gameObject.SetActive(false);
    }
}
