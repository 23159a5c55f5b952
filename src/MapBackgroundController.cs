using UnityEngine;

[AddComponentMenu("Flockers/Frontend/Controller/Map screen Background")]
public class MapBackgroundController : MonoBehaviour
{
	//This component is used to change the background over 
	//the course of the map. It doesn't actually do the scrolling, 
	//it is only changing the factors on the texture. 
	
	//This scrolls the texture passed through (The texture must have a ScrollTexture 
	//component on it). 
    [Tooltip("What are we scrolling, the target must have a ScrollTexture component")]
	public ScrollTexture textureToScroll;
	
	/// <summary>
	/// Pairs are expected in ascending LevelNode x order; the search stops at the first node at or
	/// past the position, so an unsorted list blends between the wrong neighbours.
	/// </summary>
	[System.Serializable]
	public struct ColourLevelMap
	{
		//One part of the matching. With the colours and the transforms used to determine 
		//which colour we should be at for a given level. 
		public Transform LevelNode;
		public Color BackgroundColour;
	};
	[HideInInspector]
	public Color m_CurrentColor = new Color();
	[HideInInspector]
	public System.Collections.Generic.List<ColourLevelMap> m_ColourLevelMap = new System.Collections.Generic.List<ColourLevelMap>();
	
	void Awake()
	{
	}
	
	void Start()
	{
	}

	public void SetMapPosition(float xPosition)
	{
		//Set the position of the texture. 
		//Pass a parameter that is between the transforms of the positions in the levels. 
		if(textureToScroll!=null)
		{
			textureToScroll.SetTexturePosition(xPosition,0);
		}
		
		Color currentColour = new Color(1.0f,1.0f,1.0f,1.0f);
		// -1 means no node was found on that side; if both stay -1 (empty list or every node null)
		// the tint and m_CurrentColor are left unchanged.
		int left = -1, right = -1;
		for(int i = 0; i<m_ColourLevelMap.Count; i++)
		{
			if(m_ColourLevelMap[i].LevelNode == null)  continue;
			
			float position = m_ColourLevelMap[i].LevelNode.localPosition.x;
			if(position <= xPosition)
			{
				left = i;
			}
			if(position >= xPosition)
			{
				right = i;
				// A node exactly at xPosition sets both left and right to the same index, giving
				// zero distance and that node's own colour.
				break;
			}
		}
		if(left!=-1 || right!=-1)
		{
			float ratio = 0.0f;
			float totalDistance = 0.0f;
			if(left==-1)
			{
				//If we aren't looking at a position left of this then we'll 
				//just set it to match with the right object. 
				currentColour = m_ColourLevelMap[right].BackgroundColour;
			}
			else if(right==-1)
			{
				//If we aren't looking at a position right of this then we'll 
				//just set it to match with the left object. 
				currentColour = m_ColourLevelMap[left].BackgroundColour;
			}
			else
			{
				totalDistance = m_ColourLevelMap[right].LevelNode.localPosition.x - 
								m_ColourLevelMap[left].LevelNode.localPosition.x;
			
				//There are corner cases where they have the same position, 
				//so pick the one on the left. 
				if(totalDistance > 0)
				{
					// Example: left at x=100, right at x=300, position 250 gives ratio
					// (250-100)/200 = 0.75, three quarters of the way to the right colour.
					ratio = (xPosition - m_ColourLevelMap[left].LevelNode.localPosition.x)/totalDistance;
					currentColour = Color.Lerp(m_ColourLevelMap[left].BackgroundColour, 
														m_ColourLevelMap[right].BackgroundColour, 
														ratio);
				}
				else
				{
					currentColour = m_ColourLevelMap[left].BackgroundColour;
				}
			}
			if(textureToScroll!=null)
			{
				textureToScroll.SetTextureColourTint(currentColour);
			}
			m_CurrentColor = currentColour;
		}
	}
}
