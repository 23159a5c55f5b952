/*
 * At Start, joins the localized texts for the listed keys and asks the label's font to add those
 * characters to its texture at the label's size and style.
 */
using UnityEngine;

public class FontTextureFillScript : MonoBehaviour
{
	public TextMesh m_Label;
	public string[] m_TextToFill;
	
	void Start ()
	{
		if(m_Label != null && m_TextToFill != null && m_TextToFill.Length > 0)
		{
			string textToRequest = string.Empty;
			for (int i = 0; i < m_TextToFill.Length; ++i)
			{
				textToRequest += TextMan.Instance.GetText(m_TextToFill[i]);
			}

			m_Label.font.RequestCharactersInTexture(textToRequest, m_Label.fontSize, m_Label.fontStyle);
		}
	}
}
