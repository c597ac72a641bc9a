/*
 * Spell slot button that redraws itself each frame from its SpellType's state and forwards
 * selection and clicks to a SpellBook. A locked spell shows the lock image and red "Locked" text.
 * An unlocked spell shows its name and roman-numeral level in the action color. The frame turns
 * white while selected, and the icon fades when the spell is not owned.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AssignImbuedGemButton : MonoBehaviour
{
    public SpellBook spellBook;

    // Colors

    Color greyedOut = new Color(.2f, .2f, .2f, 1.0f);
    Color blackedOut = new Color(0f, 0f, 0f, 1.0f);
    /// <summary>
    /// An alpha of 0.05 leaves the icon barely visible for spells not owned.
    /// </summary>
    Color transparent = new Color(1.0f, 1.0f, 1.0f, .05f);
    Color actionColor = new Color(.98f, .815f, 0);

    [Header("Spell Settings")]
    public Image icon;
    public Image frame;
    public Image locked;
    public SpellType spell;
    public TextMeshProUGUI spellNameText;
    public TextMeshProUGUI spellLevelText;

    // Select

    private bool selected;

    void Awake()
    {
        // Update rewrites this text every frame, but only this line changes its enabled flag, so
        // the text stays hidden unless another script turns it on.
        spellNameText.enabled = false;

        OnDeselect();
        locked.color = blackedOut;
    }

    void Update()
    {
        // Locked Check

        if (spell.IsLocked())
        {
            // Highlight Icons

            frame.color = selected ? Color.white : blackedOut;

            // Text 

            locked.enabled = true;
            spellNameText.text = "Locked";
            spellNameText.color = Color.red;
            spellLevelText.text = string.Empty;
        }

        // Unlocked

        else
        {
            // Do Text

            spellNameText.text = spell.SpellNameWithLevel();
            spellLevelText.text = spell.GetLevelRomanNumeral();
            spellNameText.color = actionColor;

            // Highlight Icons

            frame.color = selected ? Color.white : greyedOut;

            // Text 

            locked.enabled = false;
        } 

        // Color Logic

        icon.color = spell.HaveSpell() ? Color.white : transparent;
    }

    // Select Button

    public void OnSelect()
    {
        // Selection only affects the frame highlight here; OnDeselect does not notify the spell
        // book.
        selected = true;
        spellBook.SetSelectedSpell(spell);
    }
    public void OnDeselect()
    {
        selected = false;
    }

    // On Click

    public void OnClick()
    {
        spellBook.AskUpgradeSpell(spell);
    }
}
