/*
 * Sizes the attached UIWidget as a fraction of the screen, optionally scaled by how far the screen
 * aspect differs from 1.5. It runs once on Start and can be rerun through UpdateMetrics; without a
 * UIWidget it does nothing.
 */
using UnityEngine;

// 
// Sets the width and height on a uiwidget in percentages
//
[AddComponentMenu("Flockers/Frontend/Setup/Auto set the width and height")]
[ExecuteInEditMode]
public class SetWidthandHeight : MonoBehaviour {
	/// <summary>
	/// Bit flags, so WidthAndHeight passes both checks in UpdateMetrics.
	/// </summary>
	public enum SetWidthandHeightenum
	{
		JustWidth = 1 << 0,
		JustHeight = 1 << 1,
		WidthAndHeight = JustWidth | JustHeight,
	}
	
	[Tooltip("Should it take the aspect ratio into account")]
	public bool m_UseWidthRatio = false;
	[Tooltip("Should it take the aspect ratio into account")]
	public bool m_UseHeightRatio = false;
	
	[Tooltip("What do you want set")]
	public SetWidthandHeightenum m_Type = SetWidthandHeightenum.JustWidth;
	
	[Range(0.0f, 1.0f)]
	public float m_WidthPercent = 0.5f;
	[Range(0.0f, 1.0f)]
	public float m_HeightPercent = 0.5f;
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		UpdateMetrics();
	}
	
	public void UpdateMetrics()
	{
		float width			= Screen.width;
		float height		= Screen.height;
		
		UIWidget Widget		= null;
		
		Widget			= gameObject.GetComponent<UIWidget>();
	
		if(Widget == null)
		{
			return;
		}
		
		float idealAspect			= 1.5f;		// 1.5 is apple ratio
		float currentAspect			= (width / height);	// we can live with both ratios
		
		// For a 1920x1080 screen, 1.778 / 1.5 gives about 1.185, so ratio-scaled sizes grow on
		// wider screens and shrink on narrower ones.
		float aspectratio			= currentAspect / idealAspect;

		if((m_Type & SetWidthandHeightenum.JustWidth) != 0)
		{
			float newWidth			= width * m_WidthPercent * UIRoot.GetPixelSizeAdjustment(gameObject);
			
			if(m_UseWidthRatio)
			{
				newWidth *= aspectratio;
			}
			
			// The cast truncates toward zero, so fractional pixels are dropped.
			Widget.width			= (int)newWidth;
		}

		if((m_Type & SetWidthandHeightenum.JustHeight) != 0)
		{
			float newHeight = height * m_HeightPercent * UIRoot.GetPixelSizeAdjustment(gameObject);
			
			if(m_UseHeightRatio)
			{
				newHeight *= aspectratio;
			}
			
			Widget.height			= (int)newHeight;
		}
		
		return;
	}
}
