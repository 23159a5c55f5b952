using UnityEngine;

public class PauseButton : MonoBehaviour {
    public void OnClicked()
    {
        // Creates the popup unless the last one is still up.
        if (m_PopupToCreate != null && popupCreated == null)
        {
            // always attached to the tophat
            popupCreated = NGUITools.AddChild(transform.parent.parent.gameObject, m_PopupToCreate);
        }
    }

    public GameObject m_PopupToCreate; // the popup we should display.
    GameObject popupCreated; // the popup shown, until it has gone

    /// <summary>
    /// Not read in this class.
    /// </summary>
    public int[] m_AvailableLevels; // needed to limit the potions and options displayed.
}
