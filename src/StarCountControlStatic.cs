/*
 * Shows the star total the rolling counter last displayed, read from SaveData, against the current
 * available total. The text is set once in Start and never updated.
 */
using UnityEngine;

public class StarCountControlStatic : MonoBehaviour
{
	private int m_iStarsCollected;
	
	private int m_iStarsAvailable;
	
	private UILabel m_StarsLabel;

			
	void Start()
	{
		m_iStarsCollected = SaveData.GetInt( "StarControlDisplayedValue", 0 );
		
		m_iStarsAvailable = LevelMan.GetTotalAvailableStars();
		
		m_StarsLabel = GetComponentInChildren<UILabel>();
		
		UpdateLabelText();
	}
	
	
	//----------------------------
	// UpdateLabelText
	//
	//
	private void UpdateLabelText()
	{
		if ( m_StarsLabel != null )
		{
			m_StarsLabel.text = m_iStarsCollected.ToString() + " / " + m_iStarsAvailable.ToString();
		}
	}
}
