using UnityEngine;

/// <summary>
/// Pans and zooms the camera. Supports touch events and mouse controls.
/// Attach to cameras, supports multiple camera scenes.
///
/// Mouse wheel to zoom, double click middle mouse button to zoom,
/// drag with left mouse button to pan.
///
/// Added Ability to snap between min and max zoom with middle mouse button double click
/// </summary>
/// <notes>
/// Currently support only one-finger pan, as we're using the other for functionality.
/// </notes>

public class CameraPanAndZoom : MonoBehaviour
{
	
	[System.Serializable]
	public struct Extents2D {
		public Vector2 min;
		public Vector2 max;
	}
	
	public Vector3 centre {
		get { return m_levelBounds.center; }
		set { }
	}
	
	public Vector3 position {
		get { return transform.position; }
		set { }
	}
	
	public float zoom {
		get { return camera.orthographicSize; }
		set { }
	}
	
	
	private bool m_bShouldResetExistingPan = false;
	
	const float m_InnerBoundsPct = 0.97f;
    const float m_BounceFactor = 1.2f;
		
	[Header("Extents")]
	[Tooltip("Defines the limits of the camera. The yellow box in the scene view shows the limits of the centre of the camera")]
	public Extents2D m_levelExtents; 

	[Header("Zoom")]
	[Tooltip("The minimum size (zoom) the camera is allowed to get to")]
	public float m_minimumZoom = 8f;
	
	[Tooltip("The maximum size (zoom) the camera is allowed to get to")]
	public float m_maximumZoom = 18f;
	
	[Tooltip("How quick the camera zooms in relation to mouse movement"), Space(10f)]
	public float m_zoomMouseSensitivity = 5f;
	
	private Bounds m_levelBounds = new Bounds();
	private Bounds m_levelBoundsInner = new Bounds();

	private Vector3 m_destinationPosition;
	private const float panLerpNormal = 2f;
	private const float panLerpDuringSnapZoom = 20f;
    private float m_destinationZoom = 20f;
	private const float zoomLerpNormal = 4f;
	private const float zoomLerpDuringSnapZoom = 10f;
	private const float snapZoomResponseValue = 0.25f;
    private float m_panTouchSensitivity = 12f;
    private float m_zoomTouchSensitivity = 9f;
	private float m_panLerpCurrent = panLerpNormal;
	private float m_zoomLerpCurrent = zoomLerpNormal;
	
	private Vector3 m_lastDragWorldPos = new Vector3(0, 0, 0); // world position this frame
    
    private Vector3 m_previousCameraPosition;
    private float m_previousZoom;
	
	private bool m_bDragging = false;
	private bool m_bHudInUse = false;
	private bool m_bPanningAvailable = true;
	
	private SheepSpawner m_SheepSpawner = null;
	
	
    private void Awake ()
	{
		m_SheepSpawner = FindObjectOfType(typeof(SheepSpawner)) as SheepSpawner;
    }
	
	// Use this for initialization
	private void Start ()
	{
		// validate editor sliders
		validateAndSetBounds();
	
		// keep track of actual camera position
		m_destinationPosition = m_previousCameraPosition = transform.position;
	
		// keep track of actual camera zoom
		m_destinationZoom = m_previousZoom = camera.orthographicSize;
    }
	
    public static int testVal = 0;
	// Update is called once per frame
	private void Update ()
	{
        // have we been moved by game elsewhere, eg. scripted transition during game etc?
        if( transform.position != m_previousCameraPosition)
        {
            m_destinationPosition = transform.position;
        }
	
        if (camera.orthographicSize != m_previousZoom)
        {
            m_destinationZoom = camera.orthographicSize;
        }
	}

    //Frame rate independent drawing
    private void LateUpdate()
    {
		// handle pan and zoom
		
        //
		// Reset HUD indicators for input blocks.
        m_bHudInUse = false;
		
		//
		// If the HUD Manager exists, we're allowed to pan and its requesting that we do so, enable panning.  Otherwise we disable it.
		if(HudMan.Exists())
		{
			m_bPanningAvailable = HudMan.Instance.CanCameraPan();
			m_bShouldResetExistingPan = HudMan.Instance.ShouldResetCameraPan();
			
			// Check to see if the player is ability targeting, if they are don't do things like reset the drag when they interact in unexpected ways.
			if(AbilityBar.Instance != null)
			{			
				m_bHudInUse = AbilityBar.Instance.IsHudBeingUsed();	
			}
		}
		
		
		//
		//
        // Reset the camera's destination positions if it it isn't equal to the 
        // camera's current positions
		// (this will undo any user input whilst certain screens are up, such as the pause menu).
        if( transform.position != m_previousCameraPosition)
        {
            m_destinationPosition = transform.position;
        }

        if (camera.orthographicSize != m_previousZoom)
        {
            m_destinationZoom = camera.orthographicSize;
        }
		
		//
		//
		// If we're in an Intro camera state, intro camera dolly, etc... are running we can't pan/zoom.  Otherwise we can.
		if(GameStateMan.instance.GetCurrentStateType() != GameStateMan.GameStateTypesEnum.IntroCamera && !InteractiveTutorialMan.Instance.IsTutorialActive() &&
			!MenuScene.IsAScreenActive() && !MenuScene.IsAPopupActive())
		{
			UpdateZoom();
			UpdatePan();
			ClampToLevelBounds();
		}
		
        // Recorded after this frame's own movement, so next frame only outside changes count as a
        // mismatch.
        m_previousCameraPosition = transform.position;
        m_previousZoom = camera.orthographicSize;
    }
	
	private void UpdateZoom()
	{
		bool bPanAndZoom = false;
		// handle zoom and pan for snap zooms
		Vector3 TouchPosition = new Vector3();
		
		// Don't allow PanAndZoom while the HUD is in use
        if (!m_bHudInUse)
        {
			// Check for mouse snap zoom n pan
			if ( Input.GetMouseButtonDown( 2 ) ) 
			{
				TouchPosition = camera.ScreenToWorldPoint(Input.mousePosition);
				// Snap n zoom can't happen while the player is messing with sheep.
				// Ignore ability bar status.
				
				if(m_SheepSpawner == null || m_SheepSpawner.IsPointInSpawner(TouchPosition) == false)
				{
					if(SheepMan.Instance == null || SheepMan.Instance.IsSheepAtPoint(TouchPosition) == false)
					{
						bPanAndZoom = true;
					}
				}
			}

			// Check for touch snap zooms n pans
			if(Input.touchCount == 1)
			{
				// snap zoom
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					// double touch
					if(Input.GetTouch(0).tapCount == 2)
					{
						// on touch, we need to move our focal point to that spot
						TouchPosition = camera.ScreenToWorldPoint(Input.GetTouch(0).position);
							
						// Snap n zoom can't happen while the player is messing with sheep.
						// Ignore ability bar status.
						if(m_SheepSpawner == null || m_SheepSpawner.IsPointInSpawner(TouchPosition) == false)
						{
							if(SheepMan.Instance == null || SheepMan.Instance.IsSheepAtPoint(TouchPosition) == false)
							{
								bPanAndZoom = true;
							}
						}
					}
				}
			}
		}
			
		// If we found that we're allowed to have an active snap Zoom, handle it.
		if (bPanAndZoom == true)
		{
			// stop any current movement
			m_bDragging = false;
			
			m_destinationPosition = TouchPosition;
			m_panLerpCurrent = panLerpDuringSnapZoom;
			m_zoomLerpCurrent = zoomLerpDuringSnapZoom;
			
			// Snap zoom toggles: only an exact match with the maximum sends it to the minimum, so
			// any destination below the maximum (including mid-zoom) snaps out to the maximum
			// first.
			if (m_destinationZoom == m_maximumZoom) // This is how we snap between the min and max zooms
				m_destinationZoom = m_minimumZoom;
			else
				m_destinationZoom = m_maximumZoom;

		}
        else // We didn't hit a pan and zoom
        {
			// Allow user input on the mouse wheel.
			float wheelDelta = Input.GetAxis("Mouse ScrollWheel");
			m_destinationZoom -= wheelDelta * m_zoomMouseSensitivity;			
				
			// Allow user input on touch screen for pinch-zooms.
			// If there are two cursors.  We assume it's a pinch zoom.
            if (Input.touchCount == 2)
            {
                if (AbilityBar.Instance == null || AbilityBar.Instance.IsHudBeingUsed() == false)
                {
                    // stop any current dragging
                    m_bDragging = false;

                    // pinch zoom as before
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);

                    // work out position of touches this frame
                    Vector3 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector3 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    // compare sqr dist to avoid expensive magnitude calls
                    float prevTouchSqrDist = (camera.ScreenToWorldPoint(touchZeroPrevPos) - camera.ScreenToWorldPoint(touchOnePrevPos)).sqrMagnitude;
                    float dist = (camera.ScreenToWorldPoint(touchZero.position) - camera.ScreenToWorldPoint(touchOne.position)).sqrMagnitude;

                    // A positive diff means the fingers moved together, which increases the
                    // orthographic size and zooms out. Squared world distances make the response
                    // grow faster than linear with pinch size.
                    float diff = prevTouchSqrDist - dist;

                    // change zoom destination, not actual zoom
                    m_destinationZoom += diff * m_zoomTouchSensitivity * RealTime.deltaTime;
                }
            }
        }
        // The clamp runs every frame, so wheel, pinch and snap targets all stay within the min and
        // max zoom.
        m_destinationZoom = Mathf.Clamp(m_destinationZoom, m_minimumZoom, m_maximumZoom);

        // lerp to zoom destination
        camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, m_destinationZoom, m_zoomLerpCurrent * RealTime.deltaTime);
	}
	
	
	private void UpdatePan()
	{
        // Pan input is ignored while a snap zoom is running, since the snap raises the pan lerp to
        // panLerpDuringSnapZoom; it returns once the zoom settles and the lerps are reset below.
        if (m_panLerpCurrent < panLerpDuringSnapZoom)
        {			
			// MOBILE INPUT
			if(Input.touchCount > 0)
			{
	            if(Input.touchCount == 1)
	            {
	                Touch t = Input.GetTouch(0);
	                // handle starting and stopping drag
	                switch(t.phase)
	                {
	                    case TouchPhase.Began:
	                        StartDrag(t.position);
	                        break;
	
	                    case TouchPhase.Canceled:
	                    case TouchPhase.Ended:
	                        m_bDragging = false;
	                        break;
	                }
	
	                if(m_bDragging == true)
	                {
	                    if(m_bPanningAvailable == true)
	                    {
	                        UpdateDestinationWithDrag(t.position);
	                    }
						else if(m_bShouldResetExistingPan == true)
						{
							m_destinationPosition = transform.position;
							m_lastDragWorldPos = transform.position;
						}
	                    else // We need to reset the current drag position, because we don't want to do anything right now.
	                    {
	                        m_lastDragWorldPos = camera.ScreenToWorldPoint(t.position); 
	                    }
	                }
	            }
			}
			// PC STYLE INPUT
			else
			{
	            // allow control using mouse
	            // we actually need to check whether the mouse has moved, as GetMouseButton is true even if assigned to a UI event, such as small camera
	            
				// holding mouse button down; track last recorded frame
	            if(Input.GetMouseButton(0))
	            {
	                if(m_bDragging == false)
	                {
	                    StartDrag(Input.mousePosition); // just start drag on first frame, don't update destination
	                }
	            }
				// instantly stop dragging on mouse up
	            else
	            {
	                m_bDragging = false;
	            }
	
				// as long as we're still dragging...
	            if(m_bDragging == true)
	            {
	                if(m_bPanningAvailable == true)
	                {
	                    UpdateDestinationWithDrag(Input.mousePosition);
	                }
					else if(m_bShouldResetExistingPan == true)
					{
						m_destinationPosition = transform.position;
						m_lastDragWorldPos = transform.position;
					}
	                else // We need to reset the current drag position, because we don't want to do anything right now.
	                {
	                    m_lastDragWorldPos = camera.ScreenToWorldPoint(Input.mousePosition); 
	                }
	            }
	        
			}
		}
	    
        // Only do the position reset if we need to.  This lets us do stuff like restarting the level.
        if (m_destinationPosition != transform.position && m_bPanningAvailable == true)
        {
            // If we haven't been actively doing some kind of user pan-zoom action, bounce off of the safe zone bounds
            if (!m_bDragging)
            {
                BounceCameraFromInnerBounds();
            }

            // Capping the timestep at about 30 FPS keeps a long frame from making the lerp factor
            // overshoot; at 2 * 0.0333 the camera covers about 6.7% of the remaining distance per
            // frame.
            float panTimeDelta = Mathf.Min(RealTime.deltaTime, 0.0333f);	// Timestep to keep pan velocity consistent across low framerates
																			// Min value approximates 30FPS, makes for a smooth transition if frame
																			// time hiccups get too bad.
            transform.position = Vector3.Lerp(transform.position, m_destinationPosition, m_panLerpCurrent * panTimeDelta);
        }
		
		// check for snapping from loupe and zoom, to screen zoom
		if (m_panLerpCurrent > panLerpNormal)
			if (Mathf.Abs(camera.orthographicSize - m_destinationZoom) < snapZoomResponseValue)
			{
				m_zoomLerpCurrent = zoomLerpNormal;
				m_panLerpCurrent = panLerpNormal;
			}
	}
	
	private void StartDrag(Vector3 screenPos)
	{
        if (!m_bHudInUse)
        {
		    m_bDragging = true;
		    m_lastDragWorldPos = camera.ScreenToWorldPoint(screenPos);
        }
	}
	
	private void UpdateDestinationWithDrag(Vector3 screenPos)
	{
		Vector3 newPos = camera.ScreenToWorldPoint(screenPos);
		Vector3 deltaPos = newPos - m_lastDragWorldPos;
		// World delta opposes the drag so the scene follows the finger. It is multiplied by the
		// pan sensitivity, e.g. a 0.1 unit move shifts the destination 1.2 units at 12.
		m_destinationPosition -= deltaPos * m_panTouchSensitivity;
		m_lastDragWorldPos = newPos;
	}


    /// <summary>
    /// Runs only while a pan or zoom is still converging. The destination is snapped to the clamped
    /// position too, otherwise the next lerp would drag the camera back out.
    /// </summary>
    private void ClampToLevelBounds()
    {
        // Apply parameter updates
        if( m_destinationPosition != transform.position || camera.orthographicSize != m_destinationZoom )
        {
            Vector3 tmpV = transform.position;
            if( ClampPosition(ref tmpV) )
            { 
                transform.position = tmpV;  
                this.m_destinationPosition = tmpV;
            }
        }
    }

    /// <summary>
    /// Inner bounds are 97% of the level bounds, so this soft push starts just before the hard
    /// clamp in ClampToLevelBounds would act. It only runs when not dragging, so a drag can press
    /// past the edge until release.
    /// </summary>
    private void BounceCameraFromInnerBounds()
    {
        // Look for OOB
        float tmpWorldSpaceCameraXOffset = camera.orthographicSize * camera.aspect;
        
        // H-Axis
        if (transform.position.x + tmpWorldSpaceCameraXOffset > m_levelBoundsInner.max.x)
        {
            BounceFromX(m_levelBoundsInner.max.x - tmpWorldSpaceCameraXOffset);
        }
        else if (transform.position.x - tmpWorldSpaceCameraXOffset < m_levelBoundsInner.min.x)
        {
            BounceFromX(m_levelBoundsInner.min.x + tmpWorldSpaceCameraXOffset);
        }

        // V-Axis
        if (transform.position.y + camera.orthographicSize > m_levelBoundsInner.max.y)
        {
            BounceFromY(m_levelBoundsInner.max.y - camera.orthographicSize);
        }
        else if (transform.position.y - camera.orthographicSize < m_levelBoundsInner.min.y)
        {
            BounceFromY(m_levelBoundsInner.min.y + camera.orthographicSize);
        }
    }

    private void BounceFromY(float clampY)
    {
        // The bounce reflects the overshoot: the camera is set to the inner edge and the
        // destination moves back past it by 1.2 times the gap, so the next lerps ease it inward,
        // e.g. position 10 with destination 12 puts the destination at 9.6.
        float OOBDelta = transform.position.y - m_destinationPosition.y;
        transform.position = new Vector3(transform.position.x, clampY, transform.position.z);
        m_destinationPosition.y += OOBDelta * m_BounceFactor;
    }

    private void BounceFromX(float clampX)
    {
        float OOBDelta = transform.position.x - m_destinationPosition.x;
        transform.position = new Vector3(clampX, transform.position.y, transform.position.z);
        m_destinationPosition.x += OOBDelta * m_BounceFactor;
    }

    /// <summary>
    /// Keeps the whole view, not only its centre, inside the level bounds. Returns true only if an
    /// axis was moved. If the view is larger than the level on an axis, the max branch wins and the
    /// view aligns to the max edge.
    /// </summary>
    private bool ClampPosition(ref Vector3 toClamp)
    {
        // return either volume of resulting camera max/min out
        bool returnVal = false;
        float tmpWorldSpaceCameraXOffset = camera.orthographicSize * camera.aspect;
        if (toClamp.x + tmpWorldSpaceCameraXOffset > m_levelBounds.max.x)
        {
            returnVal = true;
            toClamp.x = (m_levelBounds.max.x - tmpWorldSpaceCameraXOffset);
        }
        else if (toClamp.x - tmpWorldSpaceCameraXOffset < m_levelBounds.min.x)
        {
            returnVal = true;
            toClamp.x = m_levelBounds.min.x + tmpWorldSpaceCameraXOffset;
        }
		
        if (toClamp.y + camera.orthographicSize > m_levelBounds.max.y)
        {
            returnVal = true;
            toClamp.y = m_levelBounds.max.y - camera.orthographicSize;
        }
        else if (toClamp.y - camera.orthographicSize < m_levelBounds.min.y)
        {
            returnVal = true;
            toClamp.y = (m_levelBounds.min.y + camera.orthographicSize);
        }
        return returnVal;
    }

	/// <summary>
	/// Draws a yellow box representing the limits within which the centre position of the camera is allowed to go.
	/// </summary>
	private void OnDrawGizmos ()
	{
		Vector3 levelPosition = new Vector3 ((m_levelExtents.min.x + m_levelExtents.max.x) * 0.5f, (m_levelExtents.min.y + m_levelExtents.max.y) * 0.5f, 0);
		Vector3 levelBounds = new Vector3 (m_levelExtents.max.x - m_levelExtents.min.x, m_levelExtents.max.y - m_levelExtents.min.y, 1);

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube (levelPosition, levelBounds);
	}
	
	/// <summary>
	/// Corrects the inspector sliders so that the min and max values are the correct way around, etc...
	/// </summary>
	private void OnValidate ()
	{
		// validate values set in the inspector
		validateAndSetBounds();

        // we just force our camera starting position to the current one
        m_destinationPosition = transform.position;

		m_panTouchSensitivity 	= m_panTouchSensitivity 	< 0 ? 0 : m_panTouchSensitivity;
		m_zoomMouseSensitivity 	= m_zoomMouseSensitivity 	< 0 ? 0 : m_zoomMouseSensitivity;
		m_zoomTouchSensitivity 	= m_zoomTouchSensitivity 	< 0 ? 0 : m_zoomTouchSensitivity;
		m_zoomLerpCurrent 		= m_zoomLerpCurrent 		< 0 ? 0 : m_zoomLerpCurrent;

		// The maximum zoom is kept one unit below half of each level dimension. Height is the
		// direct limit for orthographic size; width is divided by the aspect, as the view is
		// orthographic size times the aspect wide on each side.
		float maxZoomForCameraBounds = m_levelBounds.size.x * 0.5f / camera.aspect;
		float maxZoomForScreenBounds = m_levelBounds.size.y * 0.5f;

		if (m_maximumZoom > maxZoomForCameraBounds)
			m_maximumZoom = maxZoomForCameraBounds - 1;	
		if (m_maximumZoom > maxZoomForScreenBounds)
			m_maximumZoom = maxZoomForScreenBounds - 1;
		
		// sanity check zoom levels
		if(camera.orthographicSize > m_maximumZoom)
			camera.orthographicSize = m_maximumZoom;
	}

	/// <summary>
	/// Validates the editor window extents and sets up the internal representation of the level bounds.
	/// </summary>
	private void validateAndSetBounds ()
	{
		// Swapping reversed extents keeps min at most max, so the bounds size is never negative.
		if (m_levelExtents.min.x > m_levelExtents.max.x)
		{
			float temp = m_levelExtents.max.x;
			m_levelExtents.max.x = m_levelExtents.min.x;
			m_levelExtents.min.x = temp;
		}
		if (m_levelExtents.min.y > m_levelExtents.max.y)
		{
			float temp = m_levelExtents.max.y;
			m_levelExtents.max.y = m_levelExtents.min.y;
			m_levelExtents.min.y = temp;
		}
		
		Vector3 levelPosition = new Vector3 ((m_levelExtents.min.x + m_levelExtents.max.x) * 0.5f, (m_levelExtents.min.y + m_levelExtents.max.y) * 0.5f, 0);
		Vector3 levelBounds = new Vector3 (m_levelExtents.max.x - m_levelExtents.min.x, m_levelExtents.max.y - m_levelExtents.min.y, 1);
		
        m_levelBounds.center = levelPosition;
        m_levelBounds.size = levelBounds;
		
        m_levelBoundsInner.center = levelPosition;
        // Inner bounds share the centre but are scaled to 97%, e.g. a 100-unit level gives a
        // 97-unit bounce zone.
        m_levelBoundsInner.size = levelBounds * m_InnerBoundsPct;
    }
}
