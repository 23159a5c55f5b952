/*
 * Awake sets the music, sound-effect and gore toggle buttons to match the current music and sound
 * state and the saved gore setting, skipping any toggle whose object isn't found; build info is
 * shown while this object is enabled and hidden again on disable or destroy.
 */
using UnityEngine;

public class OptionsScreenStartup : MonoBehaviour {
    void Awake() {
		//Update the music toggle
		GameObject musicToggle = GameObject.Find("MusicToggleButton");
		if(musicToggle != null) {
			bool musicIsOn = MusicPlayerMan.Instance.IsMusicOn();
			musicToggle.GetComponentInChildren<ToggleButton>().SetActive(musicIsOn);
		}
		
		//Update the sound toggle
		GameObject soundToggle = GameObject.Find("SoundFXToggleButton");
		if(soundToggle != null) {
			bool soundIsOn =MusicPlayerMan.Instance.IsSoundOn();
			soundToggle.GetComponentInChildren<ToggleButton>().SetActive(soundIsOn);
		}

		//Update the Gore toggle
		GameObject goreToggle = GameObject.Find("GoreToggleButton");
		if(goreToggle != null) {
			// Gore counts as on only when the saved value is exactly 1; a missing key reads as 0,
			// so it shows as off.
			bool goreIsOn = SaveData.GetInt("GoreStatus", 0) == 1 ? true : false;
			goreToggle.GetComponentInChildren<ToggleButton>().SetActive(goreIsOn);
		}
    }
	
	void OnDestroy()
	{
		AppSettingsMan.Instance.HideBuildInfo();
	}
	
	void OnEnable()
	{
        AppSettingsMan.Instance.ShowBuildInfo();
	}
	
	void OnDisable()
	{
		AppSettingsMan.Instance.HideBuildInfo();
	}
}
