using UnityEngine;

public class BackgroundMan : MonoBehaviour
{
	[Tooltip("The camera this bckground is attached to. If blank then use the scene's main camera")]
	public Camera m_camera;		// the camera this background is attached to

	// protected
	private Vector3 m_levelCentre;
	private CameraPanAndZoom m_cameraPanAnZoomer;
	private SpriteRenderer[] m_layerImages;
	private Vector3[] m_layerOffsets;

	// settings
	public float m_panAmount = 0.1f;			// Pan amount from 0.0 ( stays still ) to 1.0 ( looks exactly like camera )
	public float m_zoomDepthScale = 1.0f;		// Object scale when camera zoom is at 0.0
	private float m_zoomScale = 0.0555f;		// Modifier to zoom amount (must be (1.0 / maximumzoom) to get nominal results )

	// MonoBehaviour functions
	void Start ()
	{
		if(m_camera == null)
		{
			m_camera = Camera.main;	
		}	

		if(m_camera != null)
		{
			m_cameraPanAnZoomer = m_camera.GetComponent<CameraPanAndZoom>();
		}
		if(m_cameraPanAnZoomer)
		{
			m_levelCentre = m_cameraPanAnZoomer.centre;
			// The fallback value 0.055555556 below is 1/18.
			m_zoomScale   = 1.0f / m_cameraPanAnZoomer.m_maximumZoom;
		}
		else
		{
			m_levelCentre.Set(0.0f, 0.0f, 0.0f);
			m_zoomScale = 0.055555556f;
		}

		m_layerImages = gameObject.GetComponentsInChildren<SpriteRenderer>();
		m_layerOffsets = new Vector3[m_layerImages.Length];
		for(int i=0; i<m_layerImages.Length; i++)
		{
			// Starting positions are captured once, so pan offsets are added to these and never
			// accumulate.
			m_layerOffsets[i] = m_layerImages[i].transform.localPosition;
		}
	}
	
	void Update ()
	{
	}

	void LateUpdate()
	{
		if(m_camera == null)
		{
			return;
		}	

		Vector3 newPos = m_camera.transform.position;
		// The root follows the camera in x and y but keeps its own depth.
		newPos.z = transform.position.z;
		transform.position = newPos;
		// position each layer relative to the camera
		int layerIndex = 0;
		foreach(SpriteRenderer layer in m_layerImages)
		{
			// set the layer's pan offset
			newPos.x = m_layerOffsets[layerIndex].x + (m_levelCentre.x - m_camera.transform.position.x) * m_panAmount * (1.0f / layer.transform.localPosition.z);
			newPos.y = m_layerOffsets[layerIndex].y + (m_levelCentre.y - m_camera.transform.position.y) * m_panAmount * (1.0f / layer.transform.localPosition.z);
			newPos.z = m_layerOffsets[layerIndex].z;
			
			layer.transform.localPosition = newPos;
			
			// scale layer rendered size to stay same on-screen size relative to camera zoom
			Vector3 layerScale;
			// Example: orthographic size 9, zoom scale 1/18 and depth scale 1 give a scale of 1.5.
			layerScale.x = m_camera.orthographicSize * m_zoomScale + m_zoomDepthScale;
			layerScale.y = layerScale.x;
			layerScale.z = 1.0f;
			layer.transform.localScale = layerScale;

			layerIndex++;
		}
	}
}
