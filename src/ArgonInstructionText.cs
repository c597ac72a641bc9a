/*
 * Shows an action's keyboard and controller binding names, looked up through InputControl, beside
 * a description. All three labels are tinted from a three-entry palette indexed by the color
 * enum's integer value, which must be 0 to 2.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ArgonInstructionText : MonoBehaviour {
    public string actionName;
    public string actionDesc;

    public TextMeshProUGUI descText;
    public TextMeshProUGUI keyboardText;
    public TextMeshProUGUI joystickText;
    
    public ControllerColor color;
    Color32[] colors;
    InputControl input;

    void Awake() {
        input = InputControl.instance;

        colors = new Color32[3];
        colors[0] = new Color32(255, 94, 94, 255);
        colors[1] = new Color32(106, 255, 94, 255);
        colors[2] = new Color32(94, 227, 255, 255);
    }

    void OnEnable() {
        SetAction(actionName);
    }

    public void SetLabel(string label) {
        descText.text = label;
    }

    public void SetAction(string name) {
        keyboardText.text = input.GetKeyboardKeyNameForAction(name);
        joystickText.text = input.GetControllerKeyNameForAction(name);

        keyboardText.color = colors[(int)color];
        joystickText.color = colors[(int)color];
        // The description is reset from actionDesc here, so text set by SetLabel is replaced on
        // the next SetAction or enable.
        descText.text = actionDesc;
        descText.color = colors[(int)color];
    }
}
