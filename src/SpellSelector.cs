/*
 * Runs a radial spell wheel. Awake lays the slots in a circle around the spinner and sets the
 * static instance. While enabled, the wheel slows game time, blurs the background, lowers mixer
 * pitch and frees the cursor. Update turns the stick or mouse direction into a spinner rotation
 * and picks the owned slot pointing most nearly that way. OnDisable undoes the settings and asks
 * the wand manager to select that slot, so AssignPlayerToSpellSelector must run first.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SpellSelector : MonoBehaviour {
    public static SpellSelector instance;

    InputControl input;
    WandManager wandManager;
    ArgonMain main;

    [Header("Blur background")]
    public GameObject blurCamera;

    [Header("Spell Slots")]
    public Image spinner;
    public Image[] spellSlots;
    Image[] spellFrames;
    public TextMeshProUGUI spellNameText;
    public Color defaultColor;
    public Color lockedColor;

    // parameters for controller input analog stick to adjust
    public float slotRadius = 40;

    [Header("Audio")]
    public AudioMixer mixer;
    public AudioClip wheelUp;
    public AudioClip wheelSelectHave;
    public AudioClip wheelSelectHaveNot;
    public AudioClip wheelDown;
    public float haveVolume;
    public float haveNotVolume;

    AudioSource source;
    int lastSlot = 0;

    BlurOptimized blur;

    int selectedSlot = 0;
    Vector2[] slotVectors;

    float currentAngle = 0;
    Vector3 orig;
    Vector3 big;

    int numSpells;
    SpellType[] spells;

    Vector2 screenMiddle;
    Vector2 cursorScreenPos;

    Vector2 stick = new Vector2();

    void Awake() {
        instance = this;
        input = InputControl.instance;
        main = ArgonMain.instance;

        Vector2 center = spinner.rectTransform.localPosition;
        numSpells = spellSlots.Length;

        spellFrames = new Image[numSpells];
        slotVectors = new Vector2[numSpells];
        spells = new SpellType[numSpells];

        for (int i = 0; i < slotVectors.Length; i++) {
            spells[i] = new SpellType(i);

            spellFrames[i] = spellSlots[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Image>();

            // Slot i sits at i/n of a turn plus 180°, counterclockwise from +x. With 8 slots, slot
            // 0 is on the left, slot 2 below and slot 4 on the right.
            float angle = (float)i / (float)numSpells;
            float angleDeg = (angle * 360);
            Vector2 vec = DegToVector2(angleDeg + 180);
            spellSlots[i].rectTransform.localPosition = center + (vec * slotRadius);
            slotVectors[i] = vec;
        }

        // Every slot rests at slot 0's scale, and the selected one grows to 1.2×.
        orig = spellSlots[0].rectTransform.localScale;
        big = orig * 1.2f;

        blur = blurCamera.GetComponent<BlurOptimized>();

        source = gameObject.AddComponent<AudioSource>();
        source.spatialBlend = 0;
    }

    public void AssignPlayerToSpellSelector(FPSPlayer spawnedPlayer) {
        wandManager = spawnedPlayer.wandManager;
    }

    void OnEnable() {
        main.selectingSpell = true;
        blur.enabled = true;
        source.PlayOneShot(wheelUp);

        // Game time runs at a tenth of normal until OnDisable sets it back to 1.
        Time.timeScale = 0.1f;
        mixer.SetFloat("master_pitch", 0.3f);

        // The center is in normalized screen coordinates, matching cursorScreenPos.
        screenMiddle = new Vector2(0.5f, 0.5f);

        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = true;
    }

    void OnDisable() {
        main.selectingSpell = false;

        Time.timeScale = 1;
        blur.enabled = false;

        // The coroutine runs on the wand manager, so it isn't tied to this object while it is
        // being disabled.
        wandManager.StartCoroutine(wandManager.SelectSpell(selectedSlot));
        source.PlayOneShot(wheelDown);

        mixer.SetFloat("master_pitch", 1);
        Cursor.visible = false;
    }

    void Update() {
        stick.Set(input.rawLookX, input.rawLookY);
        // A stick past the deadzone takes priority over the mouse.
        bool active = stick.magnitude > input.deadzone;

        if (!active && !input.mouseMoved) {
            UpdateSlotAnimations();
            return;
        }

        Vector2 a;

        if (active) { // controller input analog stick
            stick.Normalize();
            // Subtracting 90° leaves the spinner unrotated for straight up (0, 1) and turns it
            // -90° for right.
            currentAngle = (Mathf.Atan2(stick.y, stick.x) * Mathf.Rad2Deg) - 90;
            // a is the reversed direction, so the smallest dot product with a marks the slot most
            // aligned with the input. A stick pushed right gives a = (-1, 0), and the right-hand
            // slot scores -1.
            a = new Vector2(-stick.x, -stick.y);
        } else { // mouse input on screen
            cursorScreenPos.Set(input.mousePosition.x / Screen.width, input.mousePosition.y / Screen.height);
            Vector2 mouseAngle = (cursorScreenPos - screenMiddle).normalized;
            currentAngle = (Mathf.Atan2(mouseAngle.y, mouseAngle.x) * Mathf.Rad2Deg) - 90;
            a = new Vector2(-mouseAngle.x, -mouseAngle.y);
        }

        spinner.rectTransform.rotation = Quaternion.Euler(0, 0, currentAngle);

        // 999 exceeds any dot product of unit vectors, so the first owned slot always takes it.
        // Ties go to the later index, and with no owned slot selectedSlot keeps its old value.
        float angleDiff = 999;

        for (int i = 0; i < slotVectors.Length; i++) {
            if (!spells[i].HaveSpell()) {
                continue;
            }

            float a2 = Vector2.Dot(slotVectors[i], a);
            if (a2 <= angleDiff) {
                selectedSlot = i;
                angleDiff = a2;
            }
        }

        UpdateSlotAnimations();

        if(selectedSlot != lastSlot) {
            if (spells[selectedSlot].HaveSpell()) {
                source.PlayOneShot(wheelSelectHave, haveVolume);
            } else {
                source.PlayOneShot(wheelSelectHaveNot, haveNotVolume);
            }
        }
        lastSlot = selectedSlot;
    }

    void UpdateSlotAnimations() {
        // This uses scaled time. At 60 fps and timeScale 0.1, speed is 0.05, so each Lerp closes
        // about 5% of the gap per frame.
        float speed = Time.deltaTime * 30;

        for (int i = 0; i < spellSlots.Length; i++) {
            bool have = spells[i].HaveSpell();

            if (i == selectedSlot) {
                spellNameText.text = SpellType.names[i];
                spellNameText.color = spells[i].GetMagicSchoolColor();
                spellFrames[i].color = Color.Lerp(spellFrames[i].color, spellNameText.color, speed);

                spellSlots[i].color = Color.Lerp(spellSlots[i].color, Color.white, speed);
                spellSlots[i].rectTransform.localScale = Vector2.Lerp(spellSlots[i].rectTransform.localScale, big, speed);
            } else {
                Color c = have ? Color.white : Color.black;
                Color d = have ? defaultColor : lockedColor;
                spellFrames[i].color = Color.Lerp(spellFrames[i].color, c, speed);

                spellSlots[i].color = Color.Lerp(spellSlots[i].color, d, speed);
                spellSlots[i].rectTransform.localScale = Vector2.Lerp(spellSlots[i].rectTransform.localScale, orig, speed);
            }
        }
    }

    /// <summary>
    /// Returns a clockwise angle from up, from 0 to 360. (1, 0) gives 90 and (-1, 0) gives 270,
    /// since negative x adds 360 to the Atan2 result.
    /// </summary>
    public static float Vec2ToAngle(Vector2 vec) {
        if (vec.x < 0)
            return 360 - Mathf.Atan2(vec.x, vec.y) * Mathf.Rad2Deg * -1;
        else
            return Mathf.Atan2(vec.x, vec.y) * Mathf.Rad2Deg;
    }

    Vector2 DegToVector2(float degree) {
        return new Vector2(Mathf.Cos(degree * Mathf.Deg2Rad), Mathf.Sin(degree * Mathf.Deg2Rad));
    }
}
