/*
 * Eases a background highlight toward the first gem button in gemButtons that reports itself
 * highlighted, using SmoothDamp with a 0.05-second smoothing time; with no button highlighted, it
 * keeps easing toward the last target.
 */
using UnityEngine;
using UnityEngine.UI;

public class GemBackground : MonoBehaviour 
{

    public GemUIButton[] gemButtons;

    RectTransform rect;
    Vector3 target;
    Vector3 velocity;

    void Start ()
    {
        rect = GetComponent<RectTransform>();
        target = Vector3.zero;
    }
	
	void Update ()
    {
        for (int i = 0; i < gemButtons.Length; ++i)
        {
            if (gemButtons[i].highlighted)
            {
                target = gemButtons[i].GetComponent<RectTransform>().anchoredPosition;
                break;
            }
        }
        rect.anchoredPosition = Vector3.SmoothDamp(rect.anchoredPosition, target, ref velocity, 0.05f);
    }
}
