/*
 * Singleton help button that shows only when the tutorial game state gives a non-empty animation
 * name. Start copies that state's text and animation name and hides the object. Update starts a
 * pulse tween once when played time reaches the target time. OnClick opens a tutorial popup with
 * the copied values.
 */
#define ENABLE_LOGGING

using UnityEngine;

public class HelpButton : MonoBehaviour {
    public UITweener    m_PulseTween;
    private bool        m_PulseStarted;
    private bool        m_Enabled;
    private string      m_TutorialText = string.Empty;
    private string      m_TutorialAnimationName = string.Empty;

    private static HelpButton m_instance = null;
    public static HelpButton instance { get { return m_instance; } }

    private void Awake() {
        // The first instance wins, and any later HelpButton destroys its whole GameObject.
        if (m_instance == null) {
            m_instance = this;
        }
        else {
            Log.DebugOut("Extranous HelpButtons in scene!");
            Destroy(this.gameObject);
        }
    }
    private void OnDestroy() {
        // Only the registered instance clears the static reference, so a destroyed duplicate
        // leaves it in place.
        if (m_instance == this) {
            m_instance = null;
        }
    }

	private void Start() {
        if (GameStateMan.instance != null) {
            GameStateBase baseState = GameStateMan.instance.GetStateOfType(GameStateMan.GameStateTypesEnum.Tutorial);
            if (baseState != null) {
                GameState_Tutorial tutorialState = baseState as GameState_Tutorial;
                if (tutorialState != null) {
                    m_TutorialText = tutorialState.m_TutorialText;
                    m_TutorialAnimationName = tutorialState.m_TutorialAnimationName;
                }
            }
        }
        // With no animation name, m_Enabled stays false and Show never activates the button.
        if (m_TutorialAnimationName.Length > 0) {
            m_Enabled = true;
        }
        // Deactivating the object also stops Update, so the pulse check runs only while the button
        // is shown.
        Hide();
	}
	private void Update () {
        // The pulse starts at most once, because m_PulseStarted is set right after PlayForward.
        if (!m_PulseStarted && m_PulseTween != null && !m_PulseTween.enabled && GameTimerMan.Instance != null) {
            if (GameTimerMan.Instance.GetTimePlayed() >= GameTimerMan.Instance.GetTargetTime()) {
                m_PulseTween.PlayForward();
                m_PulseStarted = true;
            }
        }
	}

    public void Hide() {
        gameObject.SetActive(false);
    }
    public void Show() {
        if (m_Enabled) {
            gameObject.SetActive(true);
        }
    }

    public void OnClick() {
        if (MenuScene.Instance != null) {
            int popupId = MenuScene.Instance.CreatePopup("Popups/TutorialPopup", false);
            if (popupId != -1) {
                GameObject popupObj = MenuScene.Instance.GetPopupObject(popupId);
                if (popupObj != null) {
                    TutorialPopupScript details = popupObj.GetComponentInChildren<TutorialPopupScript>();
                    if (details != null) {
                        details.SetupTutorial(popupId, m_TutorialText, m_TutorialAnimationName, null);
                        // m_PulseTween is known non-null here, since the flag is only set after
                        // Update checked it.
                        if (m_PulseStarted) {
                            m_PulseTween.onFinished.Clear();
                        }
                    }
                }
            }
        }
    }
}
