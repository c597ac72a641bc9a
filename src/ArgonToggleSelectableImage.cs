/*
 * Swaps an Image between two sprites as an on/off toggle, and selection temporarily forces the
 * alternate sprite. The stored flag is the inverse of the reported state: toggled false means on,
 * with the default sprite showing.
 */
using UnityEngine;
using UnityEngine.UI;


public class ArgonToggleSelectableImage : MonoBehaviour
{
    public Sprite defaultSprite;
    public Sprite alternateSprite;

    private bool toggled = false;

    private Image imageComponent;

    void Awake ()
    {
        imageComponent = GetComponent<Image>();

        imageComponent.sprite = defaultSprite;
    }

    public void OnClick ()
    {
        if ( toggled ) {
            imageComponent.sprite = defaultSprite;
        }
        else {
            imageComponent.sprite = alternateSprite;
        }

        toggled = !toggled;
    }

    /// <summary>
    /// Changes only the sprite and not toggled, so OnDeselect returns to the default sprite
    /// whatever the toggle state is.
    /// </summary>
    public void OnSelect ()
    {
        imageComponent.sprite = alternateSprite;
    }

    public void OnDeselect ()
    {
        imageComponent.sprite = defaultSprite;
    }

    /// <summary>
    /// SetState(true) stores toggled false and shows the default sprite; a following OnClick shows
    /// the alternate sprite, after which GetState returns false.
    /// </summary>
    public void SetState (bool on)
    {
        toggled = !on;

        if ( on ) {
            imageComponent.sprite = defaultSprite;
        }
        else {
            imageComponent.sprite = alternateSprite;
        }
    }

    public bool GetState ()
    {
        return !toggled;
    }
}
