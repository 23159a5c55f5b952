/*
 * Stretches this object between an anchor point and a moving transform: each frame it sits at
 * their midpoint, its local Y scale equals their distance and its Z rotation lines it up with
 * them. Texture tiling is recomputed from the lossy Y scale only when that scale or the texture
 * ratio changes.
 */
using UnityEngine;


// This script will connect two objects together with a chain and auto size itself based on the distance
public class Chain : MonoBehaviour {

	// get the object the chain is fixed at and that the chain should follow
    public Transform m_fixedAnchorPoint;
    public Transform m_movingAnchorPoint;
	/// <summary>
	/// Set only in Start and UpdatePosition, from the fixed transform or else this object, so
	/// Update does not follow a moving fixed anchor.
	/// </summary>
	Vector3 m_anchorPoint;

	[Tooltip("Use this to constrain texture to a certain size")]
	public float m_textureToMeshY = 3.0f;

	Vector3 prevScale = Vector3.one;
	float prevTextureToMeshY = -1;

	void Start () {
		if(m_fixedAnchorPoint)
			m_anchorPoint = m_fixedAnchorPoint.position;
		else	
			m_anchorPoint = gameObject.transform.position;

		UpdateMetrics();
		prevScale = gameObject.transform.lossyScale;
		prevTextureToMeshY = m_textureToMeshY;
		UpdateTiling();
	}

	void Update () {
		UpdateMetrics();

		if (gameObject.transform.lossyScale != prevScale || 
			!Mathf.Approximately(m_textureToMeshY, prevTextureToMeshY))
		{
			UpdateTiling();
		}

		prevScale = gameObject.transform.lossyScale;
		prevTextureToMeshY = m_textureToMeshY;
	}


	[ContextMenu("Update Position")]
	public void UpdatePosition()
	{
		if(m_fixedAnchorPoint) {
			m_anchorPoint = m_fixedAnchorPoint.position;
		}
		else	
			m_anchorPoint = gameObject.transform.position;

		UpdateMetrics();
	}


	public void UpdateMetrics()
	{
		// sanity check
		if(m_movingAnchorPoint == null)
		{
			Log.DebugOut("ERROR: we need a movingAnchor", Log.Category.Default, null,false);

			return;
		}
		
		// calculate positions
		Vector3 scale = new Vector3(m_anchorPoint.x - m_movingAnchorPoint.position.x, m_anchorPoint.y - m_movingAnchorPoint.position.y, 0);
		// Midpoint of the two points; e.g. anchor (0,0) and moving (0,-4) give offset (0,4),
		// centre (0,-2), length 4 and Z rotation 0.
		Vector3 position = new Vector3(m_anchorPoint.x - (scale.x * 0.5f), m_anchorPoint.y - (scale.y * 0.5f), m_anchorPoint.z);			
		Vector3 mScale = transform.localScale;
		mScale.y = scale.magnitude;
		Vector3 rot = gameObject.transform.rotation.eulerAngles;
        rot.z = -Mathf.Atan2(scale.x, scale.y) * Mathf.Rad2Deg;

		// apply positions
		gameObject.transform.position = position;
		gameObject.transform.localScale = mScale;

		gameObject.transform.rotation = Quaternion.Euler (rot);
	}

	void UpdateTiling()
	{
		// update texture tiling
		float ratio = 1;
		// One texture repeat per m_textureToMeshY units of lossy height; e.g. height 6 with 3
		// gives a Y scale of 2.
		gameObject.renderer.material.mainTextureScale = new Vector2(1, (ratio * gameObject.transform.lossyScale.y)/m_textureToMeshY);
	}

}
