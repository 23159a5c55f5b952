using UnityEngine;

public class PauseButton : MonoBehaviour {
    public void OnClicked()
    {
        // Creates the popup only once per button; popupCreated is never reset here.
        if (m_PopupToCreate != null && !popupCreated)
        {
            popupCreated = true;
            // always attached to the tophat
            NGUITools.AddChild(transform.parent.parent.gameObject, m_PopupToCreate);
        }
    }

    public GameObject m_PopupToCreate; // the popup we should display.
    bool popupCreated;

    /// <summary>
    /// Not read in this class.
    /// </summary>
    public int[] m_AvailableLevels; // needed to limit the potions and options displayed.
}
