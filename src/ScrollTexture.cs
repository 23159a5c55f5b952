using UnityEngine;

/// <summary>
/// Script to scroll a UITexture across either horizontally or vertically
/// </summary>
[AddComponentMenu("Flockers/Frontend/Controller/Scrolling UITexture")]
public class ScrollTexture : MonoBehaviour 
{
	private UITexture 	m_MyTexture;
	
	/// <summary>
	/// Keep track of what the texture we are scrolling is
	/// </summary>
	void Awake() 
	{
		m_MyTexture = gameObject.GetComponent<UITexture>();
		if (m_MyTexture == null) 
		{
			Log.WarningOut("WARNING: No valid texture specified on " + gameObject.name);
		}
	}
	
	// Use this for initialization
	void Start () {}
	
	/// <summary>
	/// Moves the texture on the X or Y axis
	/// </summary>
	/// <param name="fNewValueX">New horizontal offset, in texture pixels.</param>
	/// <param name="fNewValueY">New vertical offset, in UV units.</param>
	public void SetTexturePosition(float fNewValueX, float fNewValueY)
	{
		if (m_MyTexture != null) 
		{
			// Converts pixels to UV by dividing by the widget width, so 150 on a 100-pixel-wide
			// texture gives 1.5.
			fNewValueX/=m_MyTexture.width;
			Rect tempRect = m_MyTexture.uvRect;
			tempRect.x = fNewValueX;
			tempRect.y = fNewValueY;
			
			// Keeping only the fractional part holds the offset in [0,1); 1.5 becomes 0.5 and
			// -0.25 becomes 0.75, which gives the same picture on a repeating texture.
			float fRange = Mathf.Floor(tempRect.x);
			tempRect.x -= fRange;
			
			fRange = Mathf.Floor(tempRect.y);
			tempRect.y -= fRange;

			m_MyTexture.uvRect = tempRect;
		}
	}
	
	/// <summary>
	/// Allow the texture to be tinted externally (e.g. glow the texture)
	/// </summary>
	/// <param name="newColour">New colour.</param>
	public void SetTextureColourTint(Color newColour)
	{
		if (m_MyTexture != null) 
		{
			m_MyTexture.color = newColour;
		}
	}
}
