/*
 * Places the object once at start on a screen point given as fractions of the main camera's pixel
 * size. It then shifts the object right and down by half its scaled BoxCollider2D size, or by half
 * of 1x1 without one, so the point marks the top-left corner of a centred collider.
 */
using UnityEngine;

public class UIScreenToWorld : MonoBehaviour
{
	public Vector2 m_NormalizedScreenPosition = Vector2.zero;
	
	// Use this for initialization
	void Start()
	{
		Vector2 size = new Vector2( 1.0f, 1.0f );
		
		BoxCollider2D col = collider2D as BoxCollider2D;
		
		if( col != null )
		{			
			size.x = col.size.x;
			size.y = col.size.y;
		}
		
		size.x *= transform.localScale.x;
		size.y *= transform.localScale.y;
		
		Vector3 pos = Camera.main.ScreenToWorldPoint( new Vector3( m_NormalizedScreenPosition.x * Camera.main.pixelWidth, m_NormalizedScreenPosition.y * Camera.main.pixelHeight, transform.localPosition.z ) );
		
		pos.x += size.x/2.0f;
		pos.y -= size.y/2.0f;
		
		transform.position = pos;		
	}
}
