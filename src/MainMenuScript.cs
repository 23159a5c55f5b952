/*
 * Sets the front-end background prefab by name when the main menu starts, and sets the shared menu
 * button bar to its Unknown button type.
 */
using UnityEngine;

public class MainMenuScript : MonoBehaviour 
{
    public string m_BackgroundPrefab="Background";

	// Use this for initialization
	void Start () 
    {
        if (FrontendBackground.Instance != null)
        {
            FrontendBackground.Instance.SetBackgroundPrefab(m_BackgroundPrefab);
        }

        DefaultMenuButtons buttons = FindObjectOfType<DefaultMenuButtons>();
        if (buttons != null)
        {
            // Unknown is passed as the button type, so no specific menu section is named here.
            buttons.ActivateButton(DefaultMenuButton.ButtonType.Unknown);
        }
	}
}
