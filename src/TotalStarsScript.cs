/*
 * Fills the child label once at start with collected and total stars, for example "12 / 45"; later
 * progress does not refresh it.
 */
using UnityEngine;
using SaveDataTypes;

public class TotalStarsScript : MonoBehaviour 
{
	int m_iStarsCollected;
	int m_iStarsTotal;
	UILabel m_StarsLabel;
	
	// Use this for initialization
	void Start () 
	{
		m_iStarsCollected = PlayerProgressMan.Instance.GetTotalStars();
		
		m_iStarsTotal = LevelMan.GetTotalAvailableStars();
		
		m_StarsLabel = this.GetComponentInChildren<UILabel>();
		
		if( m_StarsLabel != null )
		{
			m_StarsLabel.text = m_iStarsCollected.ToString() + " / " + m_iStarsTotal.ToString();
		}
	}
}
