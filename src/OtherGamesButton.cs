/*
 * Each frame, the button is enabled only while Chartboost reports more-apps content cached; with
 * no UIButton found at Start, the update does nothing.
 */
using UnityEngine;

public class OtherGamesButton : MonoBehaviour {
    #region MonoBehaviour Methods
    void Start() {
        button = GetComponent<UIButton>();
	}
	
	// Update is called once per frame
	void Update () {
		if(button != null) {
			button.isEnabled = ChartboostMan.Instance.IsMoreAppsCached();
		}
	}
    #endregion

    #region Member Fields
    UIButton button;
    #endregion
}
