/*
 * Shows the last wool value saved by the rolling counter on a child label, read once at Start with
 * no animation or later updates.
 */
using UnityEngine;

public class CurrencyControlStatic : MonoBehaviour
{
	private UILabel m_WoolLabel;
	private int m_WoolAmount;

	void Start()
	{
		m_WoolAmount = SaveData.GetInt("WoolControlDisplayedValue", 0);
		m_WoolLabel = GetComponentInChildren<UILabel>();
		UpdateLabelText();
	}
	
	void UpdateLabelText()
	{
		if(m_WoolLabel != null)
		{
			m_WoolLabel.text = m_WoolAmount.ToString();
		}
	}
}
