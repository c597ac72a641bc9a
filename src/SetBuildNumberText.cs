/*
 * Writes a fixed build label into the TextMeshPro text on the same object when it starts.
 */
using UnityEngine;
using TMPro;

public class SetBuildNumberText : MonoBehaviour
{
    private TextMeshProUGUI text;

    void Start ()
    {
        GetComponent<TextMeshProUGUI>().text = "alpha build v0.35";
    }
}
