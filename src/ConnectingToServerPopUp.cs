/*
 * Popup that keeps its animation running while the game is paused.
 */
using UnityEngine;

public class ConnectingToServerPopUp : MonoBehaviour, MenuScene.IBackButton
{
	private const string m_AnimationName = "Take 001";
	public Animation m_Animation;

    private void Update()
    {
        // While timeScale is zero, the clip's time is advanced by hand each frame using the
        // unscaled RealTime delta.
        if (Time.timeScale == 0f && m_Animation != null && m_Animation[m_AnimationName] != null)
        {
            m_Animation[m_AnimationName].time += RealTime.deltaTime;
        }
    }
	
	private void ClosePopUp()
	{
		MenuScene.Instance.RemoveTopPopup();
	}

	public void OnBackButton()
	{
	}
}
