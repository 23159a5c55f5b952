/*
 * Fills the pre-level tip panel: it applies the player's saved sheep texture to a child retexturer
 * and shows one random localized tip from a numbered set of text keys.
 */
using UnityEngine;

public class LevelInfoTipPanel : MonoBehaviour 
{
	public UILabel m_TipLabel;
	private SheepRetexturer m_SheepRetexturer;
    public int m_NumberOfTips = 15;

	void Awake()
	{
		// Looked up in Awake so the reference exists before Start applies the texture.
		m_SheepRetexturer = gameObject.GetComponentInChildren<SheepRetexturer>();
	}

	// Use this for initialization
	void Start () 
	{		
		string sheepTexture = SaveData.GetString("ActiveSheepTexture", "CH_Sheep_001");

		if (m_SheepRetexturer != null)
		{
			m_SheepRetexturer.SetTexture(sheepTexture);
		}
		
		if (m_TipLabel != null) 
		{
			// Pick a random tip to show
			int tipIndex = Random.Range(1, m_NumberOfTips + 1);
			string tipString = "FE.PrelevelHint." + tipIndex;

			if (TextMan.Instance != null)
			{
				m_TipLabel.text = TextMan.Instance.GetText(tipString);
			}
		}	
	}

	
} // End of class
