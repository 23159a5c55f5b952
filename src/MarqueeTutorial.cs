/*
 * Runs a tutorial that starts when a sheep enters its trigger. It moves and zooms the main camera
 * onto this object and forces the player to use the selection marquee. A looping hint animation
 * then plays until one more sheep has the Jumper ability than when the tutorial began. While
 * active it keeps the HUD soft-paused. Camera movement and animation time advance by
 * RealTime.deltaTime, and the animation also advances while the time scale is 0.
 */
using UnityEngine;

public class MarqueeTutorial : InteractiveTutorial 
{
	private enum State
	{
		WaitingForTrigger,
		CentreCamera,
		PlayAnimation,
		Finished,
	};

	public Animation		m_TutorialAnimation;
	public InteractiveTutorialText	m_TutorialText;

	private State			m_State = State.WaitingForTrigger;
	private int 			m_DoneTargetCount;
	private float			m_CentreCameraSpeed = 4.0f;
	private float			m_ZoomCameraSpeed = 3.0f;

	void Awake()
	{
		// Disable to start with
		if (m_TutorialAnimation != null)
		{
			m_TutorialAnimation.gameObject.SetActive(false);

			foreach (Transform child in m_TutorialAnimation.transform)
			{
				if (child)
				{
					Renderer childRenderer = child.GetComponent<Renderer>();
					if (childRenderer)
					{
						childRenderer.sortingLayerName = "Foreground";
						// On the Foreground layer, children other than SingleSelectionMarquee get
						// order 15 and draw above it at 10.
						childRenderer.sortingOrder = child.name == "SingleSelectionMarquee" ? 10 : 15;
					}
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (m_State == State.WaitingForTrigger && other.CompareTag("Sheep"))
		{
			m_State = State.CentreCamera;
		}
	}
	
	// Update is called once per frame
	void Update() 
	{ 
		switch(m_State)
		{
		     case State.CentreCamera:		UpdateState_CentreCamera(); break;
		     case State.PlayAnimation:		UpdateState_PlayAnimation(); break;
		}
	} 
	
	private void LateUpdate()
	{
		// Reapplies the soft pause on each frame the tutorial is active, except while a level is
		// loading.
		if (IsActive() && !HudMan.Instance.IsSoftPaused() && !Application.isLoadingLevel)
		{
			HudMan.Instance.SoftPause();
		}
	}

	public override bool IsActive()
	{
		if (m_State == State.WaitingForTrigger || m_State == State.Finished)
			return false;
		return true;
	}
	
	public override bool CanAbilityBeSelected()
	{
		if (m_State == State.WaitingForTrigger || m_State == State.CentreCamera)
			return false;
		return true;
	}

	private void UpdateState_CentreCamera()
	{
		Vector3 cameraPos = Camera.main.transform.position;
		Vector3 levelPos = new Vector3(transform.position.x, transform.position.y, cameraPos.z);
		Vector3 diff = levelPos - cameraPos;

		float currentCameraSize = Camera.main.orthographicSize;
		float targetCameraSize = 8.0f;
		float cameraSizeDiff = Mathf.Abs(targetCameraSize - currentCameraSize);

		// Centring is done once the camera is within 0.1 units (squared distance 0.01) and the
		// size within 0.01 of 8. Both values are then snapped exactly.
		if (diff.sqrMagnitude <= 0.01f && cameraSizeDiff <= 0.01f)
		{
			Camera.main.transform.position = levelPos;
			Camera.main.orthographicSize = targetCameraSize;

			if (SelectionMarquee.Instance != null)
			{
				SelectionMarquee.Instance.ForceUserToMarquee(true);
			}

			// The tutorial finishes when the Jumper count reaches one more than it is now; for
			// example, 2 jumpers now gives a target of 3.
			m_DoneTargetCount = SheepMan.Instance.GetNumSheepWithAbility(Sheep.AbilityFlags.Jumper) + 1;

			m_State = State.PlayAnimation;
		}
		else
		{
			// Each frame closes a fixed fraction of the remaining gap. At a 0.02 second frame the
			// position moves 8% of the way (4 × 0.02) and the size 6% (3 × 0.02).
			Camera.main.transform.position = Vector3.Lerp(cameraPos, levelPos, m_CentreCameraSpeed * RealTime.deltaTime);
			Camera.main.orthographicSize = Mathf.Lerp(currentCameraSize, targetCameraSize, m_ZoomCameraSpeed * RealTime.deltaTime);
		}
	}

	private void UpdateState_PlayAnimation()
	{
		if (SheepMan.Instance.GetNumSheepWithAbility(Sheep.AbilityFlags.Jumper) >= m_DoneTargetCount)
		{
			if (SelectionMarquee.Instance != null)
			{
				SelectionMarquee.Instance.ForceUserToMarquee(false);
			}
			if (HudMan.Instance.IsSoftPaused())
			{
				HudMan.Instance.SoftUnPause();
			}

			m_State = State.Finished;
		}

		// Handle animation.
		if (m_TutorialAnimation != null && m_TutorialAnimation["Take 001"] != null)
		{
			// The hint is hidden while a screen or popup is open and once the tutorial has
			// finished.
			if (MenuScene.IsAScreenActive() || MenuScene.IsAPopupActive() || m_State == State.Finished)
			{
				m_TutorialAnimation.gameObject.SetActive(false);
			}
			else
			{
				m_TutorialAnimation.gameObject.SetActive(true);

				// With a time scale of 0, the clip's time is advanced by hand so the hint keeps
				// playing during the pause.
				if (Time.timeScale == 0)
				{
					m_TutorialAnimation["Take 001"].weight = 1.0f;
					m_TutorialAnimation["Take 001"].time += RealTime.deltaTime;
					m_TutorialAnimation["Take 001"].enabled = true;
				}

				// At the end the clip rewinds and the tutorial text restarts, so text and
				// animation begin each loop together.
				if (m_TutorialAnimation["Take 001"].time >= m_TutorialAnimation["Take 001"].length)
				{
					m_TutorialAnimation["Take 001"].time = 0.0f;
					if (m_TutorialText != null)
					{
						m_TutorialText.Restart();
					}
				}
			}
		}
	}
}
