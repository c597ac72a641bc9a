using UnityEngine;

/// <summary>
/// Shows the Continue button only when saves exist and rewires up/down navigation around it.
/// </summary>
public class ArgonMainMenu : MonoBehaviour {
    public ArgonSelectionManager selectionManager;
    public ArgonLoadGame loadGame;
    [HeaderAttribute("Continue Feature")]
    public ArgonSelectable continueButton;
    public ArgonSelectable newButton;
    public ArgonSelectable exitButton;

    void Start()
    {
        ToggleContinueButton();
    }

    /// <summary>
    /// Called every time the panel's object gets activated.
    /// </summary>
    void OnEnable()
    {
        ToggleContinueButton();
    }

    /// <summary>
    /// Configures the main menu for the Continue button. This toggles the visibility of and updates the selectable field below and above the current active objects.
    /// </summary>
    void ToggleContinueButton()
    {
        // Relies on loadGame having already filled files.
        if (loadGame.files.Count > 0)
        {
            continueButton.gameObject.SetActive(true);
            selectionManager.SetCurrentSelection(continueButton);
            newButton.up = continueButton;
            exitButton.down = continueButton;
        }
        else
        {
            selectionManager.SetCurrentSelection(newButton);
            continueButton.gameObject.SetActive(false);
            newButton.up = exitButton;
            exitButton.down = newButton;
        }
    }
}
