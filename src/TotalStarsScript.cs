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
		
		// The total is always zero, so the label reads collected over 0.
		m_iStarsTotal = 0;
		
		m_StarsLabel = this.GetComponentInChildren<UILabel>();
		
		if( m_StarsLabel != null )
		{
			m_StarsLabel.text = m_iStarsCollected.ToString() + " / " + m_iStarsTotal.ToString();
		}
	}
}
