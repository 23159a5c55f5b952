using UnityEngine;

public class FormationRay : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}

	//		Performs a ray cast in -Y direction.
	// Returns RayCastHit2D structure and fills rayLength with the length of the ray.
	public RaycastHit2D PerformRayCast( out float rayLength )
	{
		//Origin is 0.64 units from the center of the formation.
		Vector2 origin = new Vector2( transform.position.x, transform.position.y - 0.64f );
		
		//Max length of this ray is the distance from the level edge.
		m_DownwardRayLength = 15;
		
		if( LevelBoundsMan.Instance != null )
		{
			// If the origin is already below MinY this length is zero or negative.
			m_DownwardRayLength = origin.y - LevelBoundsMan.Instance.MinY;
		}

		//Cast center ray
		RaycastHit2D rayCastHit = CastRay( origin, -Vector2.up, m_DownwardRayLength );
		
		if( rayCastHit && rayCastHit.collider )
		{
			// fraction is hit distance over the cast length, so this shrinks the length to the
			// hit; e.g. 10 units with fraction 0.4 gives 4.
			m_DownwardRayLength *= rayCastHit.fraction;
		}
		
		//Cast left
		RaycastHit2D rayCastLeft = CastRay( origin + new Vector2( -0.64f, 0 ), -Vector2.up, m_DownwardRayLength );
		if( rayCastLeft && rayCastLeft.collider )
		{
			m_DownwardRayLength *= rayCastLeft.fraction;
			// The nearest hit of the three wins, since a later ray can only hit within the shorter
			// length.
			rayCastHit = rayCastLeft;
		}

		//Cast right
		RaycastHit2D rayCastRight = CastRay( origin + new Vector2( 0.64f, 0 ), -Vector2.up, m_DownwardRayLength );
		if( rayCastRight && rayCastRight.collider )
		{
			m_DownwardRayLength *= rayCastRight.fraction;
			rayCastHit = rayCastRight;		
		}
		
		rayLength = m_DownwardRayLength;
		return rayCastHit;	
	}
	
	public void SetRenderLength( float renderLength )
	{
		if( m_LineRenderer )
		{
			m_LineRenderer.SetPosition( 0, this.transform.position - new Vector3( 0, 0.64f, 0 ) );
			m_LineRenderer.SetPosition( 1, this.transform.position - new Vector3( 0, 0.64f + renderLength, 0 ) );
		}
	}
	
	public void SetRenderColour( Color colour )
	{
		if( m_LineRenderer )
		{
			// Alpha runs from 1 at the start to 0 at the end, so the guide line fades out
			// downward.
			m_LineRenderer.SetColors( new Color( colour.r, colour.g, colour.b, 1 ), new Color( colour.r, colour.g, colour.b, 0 ) );
		}
	}
	
	RaycastHit2D CastRay( Vector2 origin, Vector2 direction, float length, bool bShow = false, float showDuration = 0 )
	{
		if( direction.sqrMagnitude > 1 )
		{
			direction.Normalize();
		}
		
		if( Debug.isDebugBuild && bShow )
		{
			Debug.DrawRay( new Vector3( origin.x, origin.y, 0 ), new Vector3( direction.x, direction.y, 0 ) * length, Color.red, showDuration );
		}

		// Sheep are left out of the mask so the ray does not stop on the formation's own
		// characters.
		int sheepLayerMask = ( 1 << LayerMask.NameToLayer("Sheep") );      

		return Physics2D.Raycast( origin, direction, length, Physics2D.DefaultRaycastLayers & ~sheepLayerMask );
	}

    public LineRenderer m_LineRenderer;

    private float m_DownwardRayLength;
}
