/*
 * Tints an Image between two colours on select and deselect, starting deselected; OnSelect does
 * nothing until Awake has cached the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArgonToggleSelectableImageColor : MonoBehaviour
{
    public Color selectedColor = new Color(1.0f, 0.682f, 0.0f);
    public Color deselectedColor = Color.white;

    private Image imageComponent;

	void Awake ()
    {
        imageComponent = GetComponent<Image>();

        imageComponent.color = deselectedColor;
	}
	
    public void OnSelect ()
    {
        if ( imageComponent == null ) return;

        imageComponent.color = selectedColor;
    }

    public void OnDeselect ()
    {
        imageComponent.color = deselectedColor;
    }
}
