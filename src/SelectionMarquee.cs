using UnityEngine;

/// <summary>
/// The player's aim in the level, with the ability chosen on the AbilityBar.
/// 
/// For the sheep abilities (Release, Jumper, SuperSheep, Exploder) a drag draws a marquee, and the
/// sheep inside it show what they would become (WhatAbilityCouldIBe) until the finger lifts and
/// they get it; a Release marquee also frees the halted sheep and takes away the formations it
/// covers. A tap on a sheep gives the ability to that sheep alone, unless the player is being made
/// to use the marquee (ForceUserToMarquee, for the tutorial that teaches it). For the formation
/// abilities the drag carries the formation cursor, flipped while the finger is left of where it
/// pressed, and lifting drops the formation there. Each aim that does something uses up the
/// ability once. Lives in the AbilityBar scene with the bar.
/// </summary>
public class SelectionMarquee : MonoBehaviour
{
	[Tooltip("A sprite of one unit square, stretched over the marquee while it is dragged")]
	public Transform m_MarqueeBox;
	[Tooltip("A press that moves less than this many pixels is a tap")]
	public float m_TapDistance = 12.0f;

	private static SelectionMarquee m_Instance = null;
	public static SelectionMarquee Instance { get { return m_Instance; } }

	private bool m_ForceMarquee = false;
	private bool m_Aiming = false;
	private bool m_IsMarquee = false;
	private AbilityEnums.AbilityType m_AimAbility = AbilityEnums.AbilityType.None;
	private AbilityEnums.AbilityType m_LastChosenAbility = AbilityEnums.AbilityType.None;
	private Vector3 m_StartScreenPos;
	private Vector3 m_StartWorldPos;
	private Vector3 m_CurrentWorldPos;

	void Awake()
	{
		m_Instance = this;
		ShowMarqueeBox(false);
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	void Update()
	{
		AbilityEnums.AbilityType chosenAbility = AbilityBar.Instance != null ? AbilityBar.Instance.GetSelectedAbility() : AbilityEnums.AbilityType.None;

		// Giving up the ability, a second finger (a pinch) or the game stopping ends the aim
		// without using anything.
		if (m_Aiming && (chosenAbility != m_AimAbility || Input.touchCount > 1 || !CanAim()))
		{
			EndAim(false);
		}

		bool pressed, held, released;
		Vector3 screenPos;
		ReadPointer(out pressed, out held, out released, out screenPos);

		// The press that chooses the ability on the bar does not aim as well, so only an ability
		// chosen before this frame starts an aim.
		if (pressed && !m_Aiming && chosenAbility != AbilityEnums.AbilityType.None && chosenAbility == m_LastChosenAbility && CanAim())
		{
			BeginAim(chosenAbility, screenPos);
		}
		else if (m_Aiming && (held || released))
		{
			UpdateAim(screenPos);
			if (released)
			{
				EndAim(true);
			}
		}

		m_LastChosenAbility = chosenAbility;
	}

	/// <summary>
	/// What a sheep (or formation block) at this position would get if the finger lifted now: the
	/// sheep ability being aimed, inside the marquee, else None.
	/// </summary>
	public AbilityEnums.AbilityType WhatAbilityCouldIBe(Vector3 position)
	{
		if (!m_Aiming || !m_IsMarquee || !IsSheepAbility(m_AimAbility))
		{
			return AbilityEnums.AbilityType.None;
		}

		float minX = Mathf.Min(m_StartWorldPos.x, m_CurrentWorldPos.x);
		float maxX = Mathf.Max(m_StartWorldPos.x, m_CurrentWorldPos.x);
		float minY = Mathf.Min(m_StartWorldPos.y, m_CurrentWorldPos.y);
		float maxY = Mathf.Max(m_StartWorldPos.y, m_CurrentWorldPos.y);
		if (position.x >= minX && position.x <= maxX && position.y >= minY && position.y <= maxY)
		{
			return m_AimAbility;
		}
		return AbilityEnums.AbilityType.None;
	}

	/// <summary>
	/// While forced, taps on single sheep do nothing and the marquee still works when the game is
	/// soft paused, as the tutorial that teaches it pauses the game.
	/// </summary>
	public void ForceUserToMarquee(bool force)
	{
		m_ForceMarquee = force;
		Log.DebugOut("SelectionMarquee::ForceUserToMarquee - " + force);
	}

	private bool CanAim()
	{
		if (GameStateMan.instance != null && GameStateMan.instance.GetCurrentStateType() != GameStateMan.GameStateTypesEnum.InGame)
		{
			return false;
		}
		if (MenuScene.IsAScreenActive() || MenuScene.IsAPopupActive())
		{
			return false;
		}
		if (HudMan.Exists() && HudMan.Instance.IsSoftPaused() && !m_ForceMarquee)
		{
			return false;
		}
		return true;
	}

	// One finger on a phone, the left mouse button on a desktop.
	private void ReadPointer(out bool pressed, out bool held, out bool released, out Vector3 screenPos)
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			pressed = touch.phase == TouchPhase.Began;
			released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			held = !pressed && !released;
			screenPos = touch.position;
			return;
		}
		pressed = Input.GetMouseButtonDown(0);
		released = Input.GetMouseButtonUp(0);
		held = !pressed && !released && Input.GetMouseButton(0);
		screenPos = Input.mousePosition;
	}

	private void BeginAim(AbilityEnums.AbilityType ability, Vector3 screenPos)
	{
		m_Aiming = true;
		m_IsMarquee = false;
		m_AimAbility = ability;
		m_StartScreenPos = screenPos;
		m_StartWorldPos = ScreenToWorld(screenPos);
		m_CurrentWorldPos = m_StartWorldPos;

		FormationType formationType = GetFormationType(ability);
		if (formationType != FormationType.None && FormationMan.Instance != null)
		{
			FormationMan.Instance.ShowCursor(formationType, m_StartWorldPos, false);
		}
		Log.DebugOut("SelectionMarquee::BeginAim - " + ability + " at " + m_StartWorldPos);
	}

	private void UpdateAim(Vector3 screenPos)
	{
		m_CurrentWorldPos = ScreenToWorld(screenPos);
		if (!m_IsMarquee && (screenPos - m_StartScreenPos).magnitude >= m_TapDistance)
		{
			m_IsMarquee = true;
		}

		FormationType formationType = GetFormationType(m_AimAbility);
		if (formationType != FormationType.None)
		{
			if (FormationMan.Instance != null)
			{
				FormationMan.Instance.ShowCursor(formationType, m_CurrentWorldPos, m_IsMarquee && m_CurrentWorldPos.x < m_StartWorldPos.x);
			}
			return;
		}

		if (m_IsMarquee)
		{
			ShowMarqueeBox(true);
			if (m_AimAbility == AbilityEnums.AbilityType.Release && FormationMan.Instance != null)
			{
				FormationMan.Instance.HighlightReleaseMarquee(true);
			}
		}
	}

	// Applies the aim if asked and it hits something, then clears it.
	private void EndAim(bool apply)
	{
		bool used = false;
		FormationType formationType = GetFormationType(m_AimAbility);
		if (formationType != FormationType.None)
		{
			if (FormationMan.Instance != null)
			{
				if (apply)
				{
					used = FormationMan.Instance.DropCursor();
				}
				else
				{
					FormationMan.Instance.HideCursor();
				}
			}
		}
		else if (apply && IsSheepAbility(m_AimAbility))
		{
			used = ApplySheepAbility();
		}

		if (m_AimAbility == AbilityEnums.AbilityType.Release && FormationMan.Instance != null)
		{
			FormationMan.Instance.HighlightReleaseMarquee(false);
		}
		ShowMarqueeBox(false);

		Log.DebugOut("SelectionMarquee::EndAim - " + m_AimAbility + (used ? " used" : " not used"));
		if (used && AbilityBar.Instance != null)
		{
			AbilityBar.Instance.UseSelectedAbility();
		}
		m_Aiming = false;
		m_IsMarquee = false;
		m_AimAbility = AbilityEnums.AbilityType.None;
	}

	private bool ApplySheepAbility()
	{
		if (SheepMan.Instance == null)
		{
			return false;
		}

		bool used = false;
		if (m_IsMarquee)
		{
			foreach (Sheep sheep in SheepMan.Instance.GetInPlaySheep())
			{
				if (WhatAbilityCouldIBe(sheep.transform.position) == m_AimAbility && ApplyToSheep(sheep))
				{
					used = true;
				}
			}
			if (m_AimAbility == AbilityEnums.AbilityType.Release && FormationMan.Instance != null)
			{
				if (FormationMan.Instance.RemoveGameFormationsWithinReleaseMarquee())
				{
					used = true;
				}
			}
		}
		else if (!m_ForceMarquee)
		{
			Sheep sheep = SheepMan.Instance.GetSheepAtPoint(m_StartWorldPos);
			if (sheep != null)
			{
				used = ApplyToSheep(sheep);
			}
		}
		return used;
	}

	// Release takes the halt away; the others are given. False when it changes nothing.
	private bool ApplyToSheep(Sheep sheep)
	{
		switch (m_AimAbility)
		{
			case AbilityEnums.AbilityType.Release:		return sheep.RemoveAbility(Sheep.AbilityFlags.Halt);
			case AbilityEnums.AbilityType.Jumper:		return sheep.GiveAbility(Sheep.AbilityFlags.Jumper);
			case AbilityEnums.AbilityType.SuperSheep:	return sheep.GiveAbility(Sheep.AbilityFlags.SuperSheep);
			case AbilityEnums.AbilityType.Exploder:		return sheep.GiveAbility(Sheep.AbilityFlags.Exploder);
		}
		return false;
	}

	private void ShowMarqueeBox(bool show)
	{
		if (m_MarqueeBox == null)
		{
			return;
		}
		if (show)
		{
			Vector3 boxPos = m_MarqueeBox.position;
			m_MarqueeBox.position = new Vector3((m_StartWorldPos.x + m_CurrentWorldPos.x) * 0.5f, (m_StartWorldPos.y + m_CurrentWorldPos.y) * 0.5f, boxPos.z);
			m_MarqueeBox.localScale = new Vector3(Mathf.Abs(m_CurrentWorldPos.x - m_StartWorldPos.x), Mathf.Abs(m_CurrentWorldPos.y - m_StartWorldPos.y), 1.0f);
		}
		if (m_MarqueeBox.gameObject.activeSelf != show)
		{
			m_MarqueeBox.gameObject.SetActive(show);
		}
	}

	private Vector3 ScreenToWorld(Vector3 screenPos)
	{
		Vector3 worldPos = Camera.main != null ? Camera.main.ScreenToWorldPoint(screenPos) : screenPos;
		worldPos.z = 0.0f;
		return worldPos;
	}

	private static bool IsSheepAbility(AbilityEnums.AbilityType ability)
	{
		return ability == AbilityEnums.AbilityType.Release || ability == AbilityEnums.AbilityType.Jumper
			|| ability == AbilityEnums.AbilityType.SuperSheep || ability == AbilityEnums.AbilityType.Exploder;
	}

	private static FormationType GetFormationType(AbilityEnums.AbilityType ability)
	{
		switch (ability)
		{
			case AbilityEnums.AbilityType.OneStep:				return FormationType.Single;
			case AbilityEnums.AbilityType.ThreeStepBackward:	return FormationType.ThreeStepBackward;
			case AbilityEnums.AbilityType.ThreeStepForward:		return FormationType.ThreeStepForward;
			case AbilityEnums.AbilityType.TwoVerticle:			return FormationType.TwoBlock;
		}
		return FormationType.None;
	}
}
