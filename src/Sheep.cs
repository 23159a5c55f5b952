#define ENABLE_LOGGING

using UnityEngine;

public class Sheep : MonoBehaviour, IBlastable, IDamage
{
	[System.FlagsAttribute] 
	public enum AbilityFlags
	{
		None 					= 0,
		Halt					= 1 << 0,
		Jumper					= 1 << 1,
		SuperSheep				= 1 << 2,
		Exploder				= 1 << 3
	}
	
	public enum State
	{
		Invalid					= 0,
		Idle					,
		Sleeping				,
		Walking					,
		Falling					,
		PreJumping				,
		Jumping					,
		Halted					,
		SteppingUp				,
		SuperSheepFlyUp			,
		Blasted					,
		Exploding				,
		Dead					,
		Exiting					,
		Exited
	}
	
	public enum FacingDirection
	{
		Left					= 0,
		Right					= 1
	}

	[System.FlagsAttribute]
	private enum CollisionFlags
	{
		None					= 0,	
		LandscapeForward		= 1 << 0,
		LandscapeBehind			= 1 << 1,
		LandscapeAbove			= 1 << 2,
		LandscapeBelow			= 1 << 3,
		SheepHaltedForward		= 1 << 4,
		SheepHaltedBehind		= 1 << 5,
		SheepHaltedAbove		= 1 << 6,
		SheepHaltedBelow		= 1 << 7,
		TinyStepForward			= 1 << 8
	}
	
	[System.FlagsAttribute]
	private enum TriggerFlags
	{
		None					= 0,
		Jump					= 1 << 0,
		StepUp					= 1 << 1,
		Formation				= 1 << 2,
		FlyIn					= 1 << 3,
		Exit					= 1 << 4
	}
	
	
	public GameObject m_SheepMesh;
	public Transform m_SheepMeshCapeTransform;
	public Transform m_SheepMeshHatTransform;
	public Transform m_SheepMeshHairTransform;
	public SheepExplodeTimer m_ExplodeTimer;
	public GameObject[] m_HaltedTriggers;
	public GameObject m_WakeUpTrigger;
	public Vector2 m_InitialVelocity = Vector2.zero;
	public FacingDirection m_InitialFacingDirection;
	public bool m_InitiallySleeping;
	public float m_DebugHaltReleaseTime = 0.0f;
	public float m_DebugHaltAtTime = 0.0f;
	public bool m_DebugMakeJumper = false;
	public bool m_DebugMakeSuperSheep = false;

	private State m_PreviousState;
	private State m_State;
	private FacingDirection m_FacingDirection;
	private float m_CosFloorAngle;
	private float m_CosWallAngle;
	private CollisionFlags m_CollisionFlags;
	private TriggerFlags m_TriggerFlags;
	private AbilityFlags m_AbilityFlags;
	private float m_TinyStepHeight = 0.0f;
	private bool m_PinnedInPlace = false;
	private GameObject m_ObjectBelow;
	private Vector2 m_LandscapeBelowNormal = -Vector2.right;
	private Vector2 m_LandscapeForwardNormal = Vector2.right;
	private Formation m_FormationToOccupy;
	private float m_FormationDistThresholdSq = 1.0f;
	private string m_CurrentAnimationName = string.Empty;
	private bool m_FallAnimationRequested = false;
	private float m_JumpPeakY = 0.0f;
	private bool m_IsPrawning = false;
	private float m_CollisionWidth = 1.2f;
	private float m_CollisionHeight = 1.2f;
	private bool m_SuperSheepFlying = false;
	private FacingDirection m_SuperSheepFlyingDirection;
	private SheepExit m_ExitObject;
	private float m_InitialExitFromDistanceSq = 0.0f;
	private Vector2 m_InitialExitFromPosition = Vector3.zero;
	private Vector2 m_InitialExitFromNormDir = Vector3.zero;
	private Vector2 m_ObjectBelowLocalPoint = Vector2.zero;
	private float m_ExplodeTime = 0.0f;
	private Vector2 m_ObstacleClearancePos = Vector2.zero;
	private float m_CurrentAnimationWaitTime = 0.0f;
	private bool m_DebugUnHalted;
	private bool m_DebugHalted;
	
	private string[] m_HaltAnimationNames = new string[]{ "Halt1", "Halt2", "Halt3", "Halt4", "Halt5", "Halt6", "Halt7" };

	//race mode scaling
	private Vector3 m_NormalScale = new Vector3(-1.0f, 1.0f, 1.0f);
	public Vector3 m_SelectedScale = new Vector3(-1.15f, 1.15f, 1.15f);

	// Unique sheep ID
	public static int s_id = 1;	// reset each level
	public int m_id;

	public Vector3 ExpLocation
	{
		get
		{
			return transform.position;
		}
	}
	
	public float ExpRadius
	{
		get
		{
			return 6.0f;
		}
	}
	
	public float ExpDamage
	{
		get
		{
			return 13.0f;
		}
	}
	
	void Awake()
	{
		m_CosFloorAngle = Mathf.Cos( 55.0f * Mathf.Deg2Rad );
		m_CosWallAngle = Mathf.Cos( 35.0f * Mathf.Deg2Rad );

		m_FormationDistThresholdSq = 1.2f * 1.2f;
		
		BoxCollider2D bc = collider2D as BoxCollider2D;
		if (bc)
		{
			m_CollisionWidth = bc.size.x;
			m_CollisionHeight = bc.size.y;
		}

		//sheep skin
		string activeSheepSkin = SaveData.GetString( "ActiveSheepTexture", "CH_Sheep_001" );
		// This is empty only if an empty string was saved, in which case the texture is left as it
		// is.
		if (activeSheepSkin != string.Empty)
		{
			SheepRetexturer sheepSkin = gameObject.GetComponentInChildren<SheepRetexturer>();
			if (sheepSkin != null)
			{
				sheepSkin.SetTexture( activeSheepSkin, false );
			}
		}

		// Sheep info for debug/console
		m_id = s_id++;
		
		m_CurrentAnimationWaitTime = 0.0f;
	}
	
	void Start()
	{
		SetFacingDirection( m_InitialFacingDirection );
		SetVelocity( m_InitialVelocity );
		// The starting normals match those reset each physics step. The forward-facing below
		// normal is meant to lose to any real floor normal.
		m_LandscapeBelowNormal = GetForwardVector();
		m_LandscapeForwardNormal = -GetForwardVector();
		
		SetState( m_InitiallySleeping ? State.Sleeping : State.Falling );
	}
	
	void Update()
	{
		if (m_DebugMakeJumper && !DoesHaveAbility( AbilityFlags.Jumper ))
		{
			GiveAbility( AbilityFlags.Jumper );
		}
		if (m_DebugMakeSuperSheep && !DoesHaveAbility( AbilityFlags.SuperSheep ))
		{
			GiveAbility( AbilityFlags.SuperSheep );
		}
	}

	void LateUpdate()
	{
		bool preview = false;
		
		AbilityEnums.AbilityType currentAction = AbilityEnums.AbilityType.None;
		// Sleeping sheep show no preview. For each ability, the preview turns on when the
		// selection would grant it and the sheep does not have it yet.
		if (SelectionMarquee.Instance != null && m_State != State.Sleeping)
		{
			currentAction = SelectionMarquee.Instance.WhatAbilityCouldIBe(gameObject.transform.position);
		}
		
		bool superCape = false;
		superCape = DoesHaveAbility( AbilityFlags.SuperSheep );
		if (!superCape && currentAction == AbilityEnums.AbilityType.SuperSheep)
		{
			preview = true;
			superCape = true;
		}

		bool prawn = false;
		prawn = DoesHaveAbility ( AbilityFlags.Jumper );
		if (!prawn && currentAction == AbilityEnums.AbilityType.Jumper)
		{
			preview = true;
			prawn = true;
		}
		
		bool exploder = false;
		exploder = DoesHaveAbility ( AbilityFlags.Exploder );
		if (!exploder && currentAction == AbilityEnums.AbilityType.Exploder)
		{
			preview = true;
			exploder = true;
		}
		
		// A release preview only enlarges the mesh and does not change any props.
		if (currentAction == AbilityEnums.AbilityType.Release && DoesHaveAbility( AbilityFlags.Halt ))
		{
			preview = true;
		}

		// Apply cape, hat flags to sheep mesh transforms
		if (superCape)
		{
			if (m_SheepMeshCapeTransform)
			{
				m_SheepMeshCapeTransform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
			}
		}
		else
		{
			if (m_SheepMeshCapeTransform)
			{
				m_SheepMeshCapeTransform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
			}
		}
		if (prawn)
		{
			if (m_SheepMeshHatTransform)
			{
				m_SheepMeshHatTransform.localScale = new Vector3( 1.062f, 1.062f, 1.062f );
			}
			if (m_SheepMeshHairTransform)
			{
				m_SheepMeshHairTransform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
			}
		}
		else
		{
			if (m_SheepMeshHatTransform)
			{
				m_SheepMeshHatTransform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
			}
			if (m_SheepMeshHairTransform)
			{
				m_SheepMeshHairTransform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
			}
		}
		
		// Explosion countdown timer
		if (exploder)
		{
			if (m_State != State.Exploding)
			{
				// Only inactive timers are reset to zero, so a countdown that is already running
				// is not restarted by this preview.
				if (m_ExplodeTimer && !m_ExplodeTimer.gameObject.activeSelf)
				{
					m_ExplodeTimer.gameObject.SetActive( true );
					m_ExplodeTimer.SetNormalizedTime( 0.0f );
				}
			}
		}
		else 
		{
			if (m_ExplodeTimer && m_ExplodeTimer.gameObject.activeSelf)
			{
				m_ExplodeTimer.gameObject.SetActive( false );
			}
		}

		if (preview)
		{
			m_SheepMesh.transform.localScale = m_SelectedScale;
		}
		else 
		{
			m_SheepMesh.transform.localScale = m_NormalScale;
		}
	}
	
	void FixedUpdate()
	{
		if (!m_DebugUnHalted)
		{
			if (m_DebugHaltReleaseTime > 0.0f && Time.timeSinceLevelLoad > m_DebugHaltReleaseTime)
			{
				RemoveAbility( AbilityFlags.Halt );
				m_DebugUnHalted = true;
			}
		}
		if (!m_DebugHalted)
		{
			if (m_DebugHaltAtTime > 0.0f && Time.timeSinceLevelLoad > m_DebugHaltAtTime)
			{
				GiveAbility( AbilityFlags.Halt );
				m_DebugHalted = true;
			}
		}
		
		FixedUpdateState_Common();
		
		switch (m_State)
		{
			case State.Idle:			FixedUpdateState_Idle();			break;
			case State.Sleeping:		FixedUpdateState_Sleeping();		break;
			case State.Walking:			FixedUpdateState_Walking();			break;
			case State.Falling:			
			case State.Jumping:			FixedUpdateState_FallingJumping();	break;
			case State.PreJumping:		FixedUpdateState_PreJumping();		break;
			case State.Halted:			FixedUpdateState_Halted();			break;
			case State.SteppingUp:		FixedUpdateState_SteppingUp();		break;
			case State.SuperSheepFlyUp:	FixedUpdateState_SuperSheepFlyUp();	break;
			case State.Blasted:			FixedUpdateState_Blasted();			break;
			case State.Exploding:		FixedUpdateState_Exploding();		break;
			case State.Dead:			FixedUpdateState_Dead();			break;
			case State.Exiting:			FixedUpdateState_Exiting();			break;
			case State.Exited:			FixedUpdateState_Exited();			break;
			case State.Invalid:			Log.ErrorOut( "Sheep::FixedUpdate - Unknown state" );	break;
		}
		
		//reset collision/trigger flags - Collisions and triggers will re-set them as they are called
		m_CollisionFlags = CollisionFlags.None;
		m_TriggerFlags = TriggerFlags.None;
		
		//reset landscape normals
		m_LandscapeBelowNormal = GetForwardVector();
		m_LandscapeForwardNormal = -GetForwardVector();
	}
	
	void OnCollisionEnter2D( Collision2D collisionInfo )
	{	
		//LandscapeAbove/LandscapeBelow collision flags are set in OnCollisionStay2D, where we can check the normals
	}
	
	void OnCollisionStay2D( Collision2D collisionInfo )
	{
		bool landscapeBelow = false;
		bool landscapeForward = false;
		
		if (collisionInfo.gameObject.CompareTag( "Floor" ))
		{
			if (collisionInfo.transform.position.y > transform.position.y)
			{
				SetCollisionFlag( CollisionFlags.LandscapeAbove );
			}
			else 
			{
				SetCollisionFlag( CollisionFlags.LandscapeBelow );
				landscapeBelow = true;
			}
		}
		if (collisionInfo.gameObject.CompareTag( "Wall" ))
		{
			if ((m_FacingDirection == FacingDirection.Left && collisionInfo.gameObject.transform.position.x < transform.position.x) ||
				(m_FacingDirection == FacingDirection.Right && collisionInfo.gameObject.transform.position.x > transform.position.x))
			{
				SetCollisionFlag( CollisionFlags.LandscapeForward );
				landscapeForward = true;
			}
			else 
			{
				SetCollisionFlag( CollisionFlags.LandscapeBehind );
			}
		}
		if (collisionInfo.gameObject.CompareTag( "WallFloor" ) || collisionInfo.gameObject.CompareTag( "PObject" ))
		{	
			if (collisionInfo.contacts.Length > 0)
			{
				//ContactPoint2D collision flags, and tiny step:
				float maxStepHeight = 0.0f;
				float stepHeight = 0.0f;
				
				ContactPoint2D[] contacts = collisionInfo.contacts;
				foreach (ContactPoint2D cp in contacts)
				{
					// Measured from the collider's bottom edge, so a contact exactly at the feet
					// gives 0. Heights of 0.1 or less count as a tiny step.
					stepHeight = cp.point.y - transform.position.y + 0.5f*m_CollisionHeight;
					if (stepHeight > maxStepHeight)
					{
						maxStepHeight = stepHeight;
					}
				}
				
				Vector2 surfaceNormal = collisionInfo.contacts[0].normal;
				
				
				// The cosine thresholds come from Awake. Normals within 55 degrees of up count as
				// floor and within 55 degrees of down as ceiling. Against the forward vector,
				// normals within 35 degrees of horizontal count as a wall ahead or behind.
				float camberDot = Vector2.Dot( GetUpVector(), surfaceNormal );
				if (camberDot >= m_CosFloorAngle)	//normal tilted too far towards sheep
				{
					SetCollisionFlag( CollisionFlags.LandscapeBelow );
					landscapeBelow = true;
				}
				else if (camberDot < -m_CosFloorAngle)	//normal tilted too far away from sheep
				{
					SetCollisionFlag( CollisionFlags.LandscapeAbove );
				}
				
				camberDot = Vector2.Dot( GetForwardVector(), surfaceNormal );
				if (camberDot < -m_CosWallAngle)	//normal tilted too far towards sheep
				{
					SetCollisionFlag( CollisionFlags.LandscapeForward );
					landscapeForward = true;
					
					// maxStepHeight starts at 0, so if all contacts lie at or below the feet it
					// stays 0 and still counts as a tiny step.
					if (maxStepHeight <= 0.1f)
					{
						m_TinyStepHeight = maxStepHeight;
						SetCollisionFlag( CollisionFlags.TinyStepForward );
					}
				}
				else if (camberDot > m_CosWallAngle)	//normal tilted too far away from sheep
				{
					SetCollisionFlag( CollisionFlags.LandscapeBehind );
				}
			}
			else
			{
				Log.ErrorOut( "Collision with GameObject tagged as WallFloor/PObject has zero points of contact" );
			}			
		}
		if (collisionInfo.gameObject.CompareTag( "Sheep" ) && collisionInfo.gameObject.layer == LayerMask.NameToLayer( "SheepHalted" ))
		{
			Sheep sheepHit = collisionInfo.gameObject.GetComponent<Sheep>();
			if (sheepHit != null)
			{
				float xDist = System.Math.Abs( transform.position.x - sheepHit.transform.position.x );
				float yDist = System.Math.Abs( transform.position.y - sheepHit.transform.position.y );
				// The dominant axis of the centre offset decides whether a halted sheep is treated
				// as beside this one or above or below it.
				if (xDist >= yDist)
				{
					if ((m_FacingDirection == FacingDirection.Left && sheepHit.transform.position.x < transform.position.x) ||
						(m_FacingDirection == FacingDirection.Right && sheepHit.transform.position.x > transform.position.x))
					{
						SetCollisionFlag( CollisionFlags.SheepHaltedForward );
						// A halted sheep is treated as a perfectly vertical wall ahead, with a
						// normal y of 0. Any later wall contact that has a larger |y| in its
						// normal will replace it.
						m_LandscapeForwardNormal = -GetForwardVector();
					}
					else 
					{
						SetCollisionFlag( CollisionFlags.SheepHaltedBehind );
					}
				}
				else 
				{
					//Sheep hit is above or below
					if (sheepHit.transform.position.y > transform.position.y)
					{
						SetCollisionFlag( CollisionFlags.SheepHaltedAbove );
					}
					else 
					{
						SetCollisionFlag( CollisionFlags.SheepHaltedBelow );
						landscapeBelow = true;
					}
				}
			}
		}
		
		// Common code for determining landscape normals and idle gameobject below
		if (landscapeBelow)
		{
			// A pinned sheep keeps the object it was pinned to, because its stored local point
			// refers to that object.
			if (!m_PinnedInPlace)
			{
				m_ObjectBelow = collisionInfo.gameObject;
			}
			
			if (collisionInfo.contacts.Length > 0)
			{
				// Walk direction follows the most parallel contact normal
				Vector2 surfaceNormal = collisionInfo.contacts[0].normal;
				if (m_FacingDirection == FacingDirection.Right)
				{
					// Only use this new normal if it's more parallel (i.e. if it's x is less)
					if (surfaceNormal.x < m_LandscapeBelowNormal.x)
					{
						m_LandscapeBelowNormal = surfaceNormal;
					}
				}
				else 
				{
					// Only use this new normal if it's more parallel (i.e. if it's x is greater)
					if (surfaceNormal.x > m_LandscapeBelowNormal.x)
					{
						m_LandscapeBelowNormal = surfaceNormal;
					}
				}
			}
		}
		
		// Find plane normal of vertical wall, or sheep halt horizontal blockages, ignoring false-positive normals due to collider corners (else sheep 'dips' as it enters area)
		if (landscapeForward && collisionInfo.contacts.Length > 0)
		{
			Vector2 surfaceNormal = collisionInfo.contacts[0].normal;
			// The reset value -forward has y = 0. A contact with a larger |y| in its normal
			// therefore replaces it and so defines the climb direction used by
			// ApplyWallFlyImpulse.
			if (Mathf.Abs(surfaceNormal.y) > Mathf.Abs(m_LandscapeForwardNormal.y))
			{
				m_LandscapeForwardNormal = surfaceNormal;
			}
		}
	}
	
	void OnCollisionExit2D( Collision2D collisionInfo )
	{
		//collisions flags are unset during the next physics update
	}
	
	void OnTriggerStay2D( Collider2D triggerCollider )
	{
		if (m_State == State.Sleeping)
		{
			if (triggerCollider.CompareTag( "Sheep" ))
			{
				SetState( State.Walking );
			}
			return;
		}
		
		if ((triggerCollider.CompareTag( "JumpLeftTrigger" ) && m_FacingDirection == FacingDirection.Left) ||
			(triggerCollider.CompareTag( "JumpRightTrigger" ) && m_FacingDirection == FacingDirection.Right))
		{
			SetTriggerFlag( TriggerFlags.Jump );
		}
		if ((triggerCollider.CompareTag( "StepUpLeftTrigger" ) && m_FacingDirection == FacingDirection.Left) ||
			(triggerCollider.CompareTag( "StepUpRightTrigger" ) && m_FacingDirection == FacingDirection.Right))
		{
			SetTriggerFlag( TriggerFlags.StepUp );
		}
		if (triggerCollider.CompareTag( "Formation" ) && m_State == State.Walking)
		{
			Formation formationHit = triggerCollider.GetComponentInParent<Formation>();
			if (formationHit != null && formationHit.IsTemplate == false)
			{
				if (FormationMan.Instance.IsGameFormationFirstAvailable( formationHit ))
				{
					SetTriggerFlag( TriggerFlags.Formation );
					m_FormationToOccupy = formationHit;
				}
			}
		}
		if (triggerCollider.CompareTag( "FlyInTrigger" ))
		{
			SetTriggerFlag( TriggerFlags.FlyIn );
		}
		if (triggerCollider.CompareTag( "SheepExit" ))
		{
			m_ExitObject = triggerCollider.gameObject.GetComponent<SheepExit>();
			if (m_ExitObject)
			{
				SetTriggerFlag( TriggerFlags.Exit );
			}
		}
	}
	
	// IBlastable
	public void Blast( float fDamage, Vector3 vDirection )
	{
		// An exploding sheep ignores blasts. A sleeping sheep is only woken and is not pushed.
		if (m_State == State.Exploding)
		{
			return;	// no point in throwing this sheep around
		}
		if (m_State == State.Sleeping)
		{
			SetState( State.Walking );	// wake him up first
			return;
		}
		
		// The impulse size equals the damage in velocity units, added to the current velocity.
		Vector2 impulse = vDirection.normalized * fDamage;
		ApplyImpulse( impulse );
		
		SetState( State.Blasted );
	}
	
	public State GetState()
	{
		return m_State;
	}
	
	public bool GiveAbility( AbilityFlags abilityFlag )
	{
		// A sleeping sheep cannot take abilities, and giving one it already has returns false.
		if (m_State != State.Sleeping && !IsAbilityFlagSet( abilityFlag ))
		{
			SetAbilityFlag( abilityFlag );
			return true;
		}
		
		return false;
	}
	
	public bool RemoveAbility( AbilityFlags abilityFlag )
	{
		if (IsAbilityFlagSet( abilityFlag ))
		{
			UnsetAbilityFlag( abilityFlag );
			return true;
		}
		return false;
	}
	
	public bool DoesHaveAbility( AbilityFlags abilityFlag )
	{
		return IsAbilityFlagSet( abilityFlag );
	}
		
	public void Kill( string reason, bool playEffect = true, string killerObject = null)
	{
		Log.DebugOut("Sheep Killed - " + reason);
		
		if (playEffect)
		{
			ParticlesMan.Instance.PlayEffect( SheepMan.Instance.GetDeathEffectType(), transform.position );
		}

		// check for a kill from buzzsaws
		if (killerObject != null)
		{
			// is the killer a buzzsaw
			if(killerObject.Contains("Buzzsaw"))
			{
				// set the achievement
				AchievementsMan.Instance.SheepBuzzsawKilled = true;
			}
		}
				
		SetState( State.Dead );
	}

	// Efficient teleport to the given world position
	public void Teleport(Vector3 teleportPosition)
	{
		// Set new position
		transform.position = teleportPosition;

		// Set movement to none
		SetVelocity(Vector2.zero);

		// Enter the idle state
		SetState(State.Idle);
		
		// Set to falling status, the sheep will determine if on solid land or remaining in flight
		SetState(State.Falling);
	}
	
	private void SetState( State newState )
	{
		// Re-entering the same state is ignored, so entry actions such as the animation and sound
		// do not repeat.
		if (m_State == newState)
		{
			return;
		}
		
		m_PreviousState = m_State;
		m_State = newState;

		// Only Halted uses the SheepHalted layer, which other sheep treat as solid ground and
		// walls. The exception is a sheep exploding straight from Halted, which keeps that layer
		// so sheep resting on it do not drop before the blast.
		gameObject.layer = LayerMask.NameToLayer( m_State == State.Halted ? "SheepHalted" : "Sheep" );
		if (m_PreviousState == State.Halted && m_State == State.Exploding)
		{
			gameObject.layer = LayerMask.NameToLayer( "SheepHalted" );
		}

		if (m_HaltedTriggers != null)
		{
			foreach (GameObject haltedTrigger in m_HaltedTriggers)
			{
				haltedTrigger.SetActive( m_State == State.Halted ? true : false );
			}
		}
		if (m_WakeUpTrigger != null)
		{
			m_WakeUpTrigger.SetActive( m_State == State.Sleeping ? true : false );
		}
		
		m_CurrentAnimationWaitTime = 0.0f;
		
		switch (m_State)
		{
			case State.Idle:			EnterState_Idle();			break;
			case State.Sleeping:		EnterState_Sleeping();		break;
			case State.Walking:			EnterState_Walking();		break;
			case State.Falling:			EnterState_Falling();		break;
			case State.PreJumping:		EnterState_PreJumping();	break;
			case State.Jumping:			EnterState_Jumping();		break;
			case State.Halted:			EnterState_Halted();		break;
			case State.SteppingUp:		EnterState_SteppingUp();	break;
			case State.SuperSheepFlyUp:	EnterState_SuperSheepFlyUp();	break;
			case State.Blasted:			EnterState_Blasted();		break;
			case State.Exploding:		EnterState_Exploding();		break;
			case State.Dead:			EnterState_Dead();			break;
			case State.Exiting:			EnterState_Exiting();		break;
			case State.Exited:			EnterState_Exited();		break;
			case State.Invalid:			Log.ErrorOut( "Sheep::SetState - Unknown state" );	break;
		}
	}
	
	
	private void EnterState_Idle()
	{
		Log.DebugOut( "Sheep::EnterState_Idle" );
		PlayAnimation( "Idle" );
	}
	
	private void EnterState_Sleeping()
	{
		Log.DebugOut( "Sheep::EnterState_Sleeping" );
		PlayAnimation( "Sleep" );
	}
	
	private void EnterState_Walking()
	{
		Log.DebugOut( "Sheep::EnterState_Walking" );
		PlayAnimation( "Run" );
		m_SuperSheepFlying = false;	//clean up whether or not we were super sheep flying (e.g. prawn getting hit by blast)
	}
	
	private void EnterState_Falling()
	{
		Log.DebugOut( "Sheep::EnterState_Falling" );
		SheepAudio.Instance.SheepEvent( State.Falling );
		m_FallAnimationRequested = true;
		m_IsPrawning = false;
		m_JumpPeakY = transform.position.y;
	}
	
	private void EnterState_PreJumping()
	{
		Log.DebugOut( "Sheep::EnterState_PreJumping" );
		PlayAnimation( "Jump" );
		m_IsPrawning = false;
		m_JumpPeakY = 0.0f;
	}
	
	private void EnterState_Jumping()
	{
		Log.DebugOut( "Sheep::EnterState_Jumping" );
		m_FallAnimationRequested = false;
		SheepAudio.Instance.SheepEvent( State.Jumping );
		Vector2 effectRelativePosOffset = GetRelativeOffset( new Vector2( 0.0f, -m_CollisionHeight*0.4f ) );
		ParticlesMan.Instance.PlayEffect( ParticleEffect.SheepDustKickUp, transform.position + new Vector3( effectRelativePosOffset.x, effectRelativePosOffset.y, 0.0f ) );
	}
	
	private void EnterState_Halted()
	{
		Log.DebugOut( "Sheep::EnterState_Halted" );
		PlayAnimation( m_HaltAnimationNames[Random.Range( 0, m_HaltAnimationNames.Length )] );
	}
	
	private void EnterState_SteppingUp()
	{
		Log.DebugOut( "Sheep::EnterState_SteppingUp" );
	}
	private void EnterState_SuperSheepFlyUp()
	{
		Log.DebugOut( "Sheep::EnterState_SuperSheepFlyUp" );
		SetVelocity( Vector2.zero );
		m_SuperSheepFlyingDirection = m_FacingDirection;
		SheepAudio.Instance.SheepEvent( State.SuperSheepFlyUp );
		PlayAnimation( "FlyUp" );
		m_IsPrawning = false;
		m_JumpPeakY = 0.0f;
	}
	
	private void EnterState_Blasted()
	{
		Log.DebugOut( "Sheep::EnterState_Blasted" );
		PlayAnimation( "Blasted" );
		m_PinnedInPlace = false;
	}
	
	private void EnterState_Exploding()
	{
		Log.DebugOut( "Sheep::EnterState_Exploding" );
		if (IsCollisionFlagSet( CollisionFlags.LandscapeBelow ) || IsCollisionFlagSet( CollisionFlags.SheepHaltedBelow ))
		{
			SetVelocity( Vector2.zero );
			if (!m_PinnedInPlace)
			{
				// This assumes a Below flag means m_ObjectBelow was set during the same physics
				// step by OnCollisionStay2D.
				if (m_ObjectBelow.rigidbody2D)
				{
					// The position is stored in the rigidbody's local space, so the pinned sheep
					// moves along with a moving platform. For a static object the world position
					// is stored instead.
					m_ObjectBelowLocalPoint = m_ObjectBelow.rigidbody2D.GetPoint(transform.position);
				}
				else
				{
					m_ObjectBelowLocalPoint = transform.position; 
				}
				m_PinnedInPlace = true;
			}
		}
		PlayAnimation( "Explode" );
	}
	
	private void EnterState_Dead()
	{
		Log.DebugOut( "Sheep::EnterState_Dead" );
		SheepAudio.Instance.SheepEvent( State.Dead );
		gameObject.SetActive( false );
	}
	
	private void EnterState_Exiting()
	{
		Log.DebugOut( "Sheep::EnterState_Exiting" );
		m_InitialExitFromPosition = transform.position;
		// This assumes m_ExitObject was set by the exit trigger in the same step.
		m_InitialExitFromNormDir = m_ExitObject.GetVectorToExit( m_InitialExitFromPosition ).normalized;
		m_InitialExitFromDistanceSq = m_ExitObject.GetSqrDistanceToExit( m_InitialExitFromPosition );
		
		//disable super explosions if exploding
		if (DoesHaveAbility( AbilityFlags.Exploder ))
		{
			RemoveAbility( AbilityFlags.Exploder );
			
			//remove timer too
			if (m_ExplodeTimer)
			{
				m_ExplodeTimer.gameObject.SetActive( false );
			}
		}
	}
	
	private void EnterState_Exited()
	{
		Log.DebugOut( "Sheep::EnterState_Exited" );
		// The exit is notified before the sheep deactivates itself.
		m_ExitObject.OnSheepExit();
		gameObject.SetActive( false );
	}
	
	private void FixedUpdateState_Common()
	{
		// Out of bounds
		if (!IsInBounds())
		{
			Kill( "Out of bounds", false );
			return;
		}
		
		// Crushed by persuing landscape/object
		if ((IsCollisionFlagSet( CollisionFlags.LandscapeBelow ) || IsCollisionFlagSet( CollisionFlags.SheepHaltedBelow )) && IsCollisionFlagSet( CollisionFlags.LandscapeAbove ))
		{
			Kill( "Crushed" );
			return;
		}
		
		// Entered sheep exit
		if (IsTriggerFlagSet( TriggerFlags.Exit ))
		{
			SetState( State.Exiting );
			return;
		}
		
		// Halted (or exploding) pinned in place
		if (m_PinnedInPlace && (m_State == State.Halted || m_State == State.Exploding))
		{
			if (m_ObjectBelow != null)
			{
				if (m_ObjectBelow.rigidbody2D)
				{
					if(m_ObjectBelow.activeSelf)
					{
						transform.position = m_ObjectBelow.rigidbody2D.GetRelativePoint(m_ObjectBelowLocalPoint);
					}
				}
				else
				{
					transform.position = m_ObjectBelowLocalPoint;
				}
			}
			rigidbody2D.velocity = Vector2.zero;
		}
		// Explosion countdown
		if (DoesHaveAbility( AbilityFlags.Exploder ) && m_State != State.Exploding)
		{
			// m_ExplodeTime == 0 means no countdown has started yet. Once set, it is never cleared
			// afterwards, so removing Exploder and giving it again continues the original
			// deadline.
			if (m_ExplodeTime == 0)
			{
				m_ExplodeTime = Time.timeSinceLevelLoad + 3.0f;
				if (m_ExplodeTimer)
				{
					m_ExplodeTimer.gameObject.SetActive( true );
					if (audio != null)
					{
						audio.Play();
					}
				}
			}
			
			float currentTimer = m_ExplodeTime - Time.timeSinceLevelLoad;
			if (m_ExplodeTimer)
			{
				// Example: with 1.5 s left, 1 - 1.5/3 = 0.5, so the timer shows half way. Values
				// are clamped to 0..1 for the overshoot on the last step.
				float normTimer = Mathf.Clamp01( 1.0f - currentTimer/3.0f );
				m_ExplodeTimer.SetNormalizedTime( normTimer );
			}
			if (currentTimer <= 0)
			{
				if (m_ExplodeTimer)
				{
					m_ExplodeTimer.gameObject.SetActive( false );
				}
				SetState( State.Exploding );
			}
		}
	}
	
	private void FixedUpdateState_Idle()
	{
		//nothing to do
	}
	
	private void FixedUpdateState_Sleeping()
	{
		// Woken up by triggers
	}
	
	private void FixedUpdateState_Walking()
	{
		// Determine/switch followup state
		if (!IsCollisionFlagSet( CollisionFlags.LandscapeBelow )
			&& !IsCollisionFlagSet( CollisionFlags.LandscapeForward )
			&& !IsCollisionFlagSet( CollisionFlags.SheepHaltedBelow )
			&& !IsCollisionFlagSet( CollisionFlags.SheepHaltedForward )
			&& !IsCollisionFlagSet( CollisionFlags.TinyStepForward ))
		{
			SetState( State.Falling );
			return;
		}
		if (DoesHaveAbility( AbilityFlags.Halt ))
		{
			if (!m_PinnedInPlace)
			{
				// This relies on m_ObjectBelow having been assigned by a collision at some earlier
				// point, since it is dereferenced without a null check.
				if (m_ObjectBelow.rigidbody2D)
				{
					m_ObjectBelowLocalPoint = m_ObjectBelow.rigidbody2D.GetPoint(transform.position);
				}
				else
				{
					m_ObjectBelowLocalPoint = transform.position; 
				}
				// The pin is set before entering Halted, because Halted skips
				// FixedUpdateState_Walking and needs m_ObjectBelow and the local point already
				// captured.
				m_PinnedInPlace = true;	//next frame there may not be an objectBelow when we go to halt state
				SetState( State.Halted );
			}
			return;
		}
		if (IsTriggerFlagSet( TriggerFlags.Formation ) && m_FormationToOccupy != null && m_FormationToOccupy.IsInPlay)
		{
			// Only occupy once close enough
			Vector3 vToFormation = m_FormationToOccupy.GetPosition() - transform.position;
			if (vToFormation.sqrMagnitude <= m_FormationDistThresholdSq)
			{
				GameObject parentGO = null;
				Vector2 relativePoint = Vector2.zero;
				if (FormationMan.Instance.OccupyGameFormation( m_FormationToOccupy, gameObject, ref parentGO, ref relativePoint ))
				{
					// The formation supplies its own parent object and local point, which override
					// any pinned surface.
					GiveAbility( AbilityFlags.Halt );	//we need to be halted, since we have to be pinned/unmoving on the formation
					
					m_ObjectBelow = parentGO;
					m_ObjectBelowLocalPoint = relativePoint;
					m_PinnedInPlace = true;
					SetState( State.Halted );
					m_FormationToOccupy = null;
					return;
				}
			}
		}
		if (IsCollisionFlagSet( CollisionFlags.LandscapeForward ) || IsCollisionFlagSet( CollisionFlags.SheepHaltedForward ))
		{
			// Check to see if we can tiny step first
			bool tinyStep = false;
			if (IsCollisionFlagSet( CollisionFlags.TinyStepForward ))
			{
				tinyStep = true;
				
				Vector2 origin = new Vector2( transform.position.x, transform.position.y );
				Vector2 start = origin + GetRelativeOffset( new Vector2( m_CollisionWidth/2.0f + 0.1f, m_CollisionHeight ) );
				Vector2 end = origin + GetRelativeOffset( new Vector2( m_CollisionWidth/2.0f + 0.1f, -(m_CollisionHeight/2.0f) ) );
				Vector2 dir = end - start;
				
				RaycastHit2D rayCheck = CastRay( start, dir, dir.magnitude, true, 3.0f );
				if (rayCheck && rayCheck.collider)
				{
					// Step height is measured from the bottom of the collider. Example: with a
					// height of 1.2 and the sheep centre at y = 5.0, a hit at y = 4.45 gives 4.45
					// - 5.0 + 0.6 = 0.05, which is still a tiny step.
					float stepHeight = rayCheck.point.y - transform.position.y + 0.5f*m_CollisionHeight;
					m_TinyStepHeight = Mathf.Max( m_TinyStepHeight, stepHeight );
					// The contact scan in OnCollisionStay2D only sees the nearest contacts. This
					// downward ray just ahead can reveal a taller obstacle, and in that case the
					// tiny step is cancelled so the larger checks below handle it instead.
					if (m_TinyStepHeight > 0.1f)
					{
						tinyStep = false;
						
						Log.DebugOut( "Sheep::FixedUpdateState_Walking - Cancelled Tiny Step as raycast shows height of " + m_TinyStepHeight + " in front of sheep" );
					}
				}
			}
			if (tinyStep)
			{
				//move sheep up by an offsetted step height, but move it away too to make sure it won't fall off the front...
				Vector2 fraction = GetRelativeOffset( new Vector2( 0.02f, m_TinyStepHeight ) );
				transform.position = new Vector3( transform.position.x + fraction.x, transform.position.y + fraction.y, transform.position.z );
			}
			else 
			{
				// Check to see if we can step up over an obstacle in our way
				if (IsTriggerFlagSet( TriggerFlags.StepUp ))
				{
					// Cast rays below the sheep, down onto the obstacle in front, and overhead
					Vector2 origin = new Vector2( transform.position.x, transform.position.y );
					Vector2 start = origin + GetRelativeOffset( new Vector2( 0.0f, -m_CollisionHeight*0.5f ) );
					Vector2 end = start + GetRelativeOffset( new Vector2( 0.0f, -m_CollisionHeight*0.5f ) );
					Vector2 dir = end - start;
					
					RaycastHit2D rayCheck = CastRay( start, dir, dir.magnitude, true, 3.0f );
					
					if (rayCheck && rayCheck.collider)
					{
						// Just check for a clear ray where we should be standing...
						Vector2 obstacleFootStart = GetRelativeOffset( new Vector2( m_CollisionWidth/2.0f + 0.3f, m_CollisionHeight ) );
						Vector2 obstacleFootEnd = GetRelativeOffset( new Vector2( m_CollisionWidth/2.0f + 0.3f, -(m_CollisionHeight/2.0f) ) );
						
						RaycastHit2D obstacleCheck = CastRay( new Vector2( transform.position.x + obstacleFootStart.x,
																			transform.position.y + obstacleFootStart.y ),
																obstacleFootEnd - obstacleFootStart,
																Mathf.Abs( obstacleFootStart.y - obstacleFootEnd.y ),
																true, 3.0f );			
						if (obstacleCheck && obstacleCheck.collider)
						{
							// Now check over his head!
							Vector2 overheadStart = GetRelativeOffset( new Vector2( 0.0f, m_CollisionHeight/2.0f - 0.2f ) );
							Vector2 overheadEnd = GetRelativeOffset( new Vector2( m_CollisionWidth*1.5f, m_CollisionHeight*1.9f ) );
							Vector2 overheadDir = overheadEnd - overheadStart;
							
							RaycastHit2D overheadCheck = CastRay( new Vector2( transform.position.x + overheadStart.x, transform.position.y + overheadStart.y ),
																overheadDir,
																overheadDir.magnitude,
																true, 3.0f );
							if (!overheadCheck || !overheadCheck.collider)
							{
								Vector2 obstacleHitPos = obstacleCheck.point;
								// obstacleFootEnd.y is the negated half height, so this measures
								// the hit height above the sheep's feet. Example: with a height of
								// 1.2, a centre y of 5.0 and a hit at y = 5.2, the result is 5.2 -
								// 5.0 + 0.6 = 0.8, which gives the middle impulse of 6.
								float obstacleHeight = obstacleHitPos.y - transform.position.y - obstacleFootEnd.y;
								
								//set the clearance pos as the top of the 'step'
								m_ObstacleClearancePos = obstacleHitPos + GetRelativeOffset( new Vector2( 0.0f, 0.2f + m_CollisionHeight/2.0f ) );
								
								Vector2 impulse = Vector2.zero;
								// Taller obstacles get a larger upward impulse. Velocity is zeroed
								// first so that the impulse alone sets the launch speed.
								if (obstacleHeight > 1.1f)
								{
									impulse = GetRelativeOffset( new Vector2( 0.0f, 7.0f ) );
								}
								else if (obstacleHeight > 0.5f)
								{
									impulse = GetRelativeOffset( new Vector2( 0.0f, 6.0f ) );
								}
								else
								{
									impulse = GetRelativeOffset( new Vector2( 0.0f, 4.0f ) );
								}
								SetVelocity( Vector2.zero );
								ApplyImpulse( impulse );
								SetState( State.SteppingUp );
								return;
							}
						}
					}
				}
				
				// Super sheep can fly up a vertical wall if there is clearance above
				if (DoesHaveAbility( AbilityFlags.SuperSheep ))
				{
					float checkDot = Vector2.Dot( m_LandscapeForwardNormal, GetUpVector() );
					// With a horizontal wall normal the dot product is 0, so only a practically
					// exact vertical wall allows flying up. Any sloped face fails this test and
					// the sheep turns around instead.
					if (Mathf.Abs( checkDot ) <= 0.00001f)	//must be a close to vertical-ish wall!
					{
						Vector2 origin = new Vector2( transform.position.x, transform.position.y );
						Vector2 start = origin + GetRelativeOffset( new Vector2( 0.46f * m_CollisionWidth, 0.5f * m_CollisionHeight ) );
						Vector2 end = origin + GetRelativeOffset( new Vector2( 0.46f * m_CollisionWidth, 1.5f * m_CollisionHeight ) );
						Vector2 dir = end - start;
						
						RaycastHit2D rayCheck = CastRay( start, dir, dir.magnitude, true, 3.0f );
						
						if (!rayCheck || !rayCheck.collider)
						{
							m_SuperSheepFlying = true;
							SetState( State.SuperSheepFlyUp );
							return;
						}
					}
				}
				
				// Otherwise couldn't step up, switch direction
				FlipFacingDirection();
				return;
			}
		}
		
		// Jump if we can?
		if (DoesHaveAbility( AbilityFlags.Jumper ) && IsTriggerFlagSet( TriggerFlags.Jump ))
		{
			// check to see if there is something in front of and below the sheep that we would hit instead of jumping
			RaycastHit2D rayCheck = CastRay(transform.position, GetRelativeOffset(new Vector2( 0.33f, -0.94f)), 2.6f, true);

			// there is nothing in the way
			if(!rayCheck || !rayCheck.collider)
			{
				ApplyImpulse( GetRelativeOffset( new Vector2( 3.1f, 4.5f ) ) );

				SetState( State.PreJumping );
				return;
			}
		}
		
		// OK just walk!
		Vector2 walkVelocity = GetWalkVelocity();
		// Adding the platform's velocity keeps the walk pace relative to a moving object
		// underneath.
		if (m_ObjectBelow && m_ObjectBelow.rigidbody2D)
		{
			walkVelocity += m_ObjectBelow.rigidbody2D.velocity;
		}
		SetVelocity( walkVelocity );
	}
	
	private void FixedUpdateState_FallingJumping()
	{
		// Landed
		if (IsCollisionFlagSet( CollisionFlags.LandscapeBelow ))
		{
			// Normal, Jumping or Falling(when supersheep) land
			if (m_IsPrawning && !DoesHaveAbility( AbilityFlags.SuperSheep ))
			{
				Kill( "Fallen to far", true );	//kill a prawn that has fallen further than max jump grounds
			}
			else
			{
				// Dust/grass puffs when sheep falls more than a tiny step height
				if (m_JumpPeakY != 0.0f)
				{
					float jumpDist = m_JumpPeakY - transform.position.y;
					// Dust is shown for falls of 2 units or more, or after any real jump.
					if (jumpDist >= 2.0f || m_State == State.Jumping)
					{
						Vector2 effectRelativePosOffset = GetRelativeOffset( new Vector2( 0.0f, -m_CollisionHeight*0.4f ) );
						ParticlesMan.Instance.PlayEffect( ParticleEffect.SheepDustKickUp, transform.position + new Vector3( effectRelativePosOffset.x, effectRelativePosOffset.y, 0.0f ) );
					}
				}
				SetState( State.Walking );
			}
			return;
		}
		// Landed on a halted sheep
		if (IsCollisionFlagSet( CollisionFlags.SheepHaltedBelow ) && !m_SuperSheepFlying)
		{
			SetVelocity( Vector2.zero );
			SetState( State.Walking );
			return;
		}
		
		if (m_FallAnimationRequested)
		{
			float jumpDist = m_JumpPeakY - transform.position.y;
			// The Fall animation is delayed until the sheep has dropped half its height, so short
			// drops off small ledges keep the current animation.
			if (jumpDist > m_CollisionHeight*0.5f)	// some threshold when 'falling'
			{
				PlayAnimation( "Fall" );
				m_FallAnimationRequested = false;
			}
		}
		
		//prawn stuff
		if (!DoesHaveAbility( AbilityFlags.SuperSheep ))
		{
			float invGravityDot = Vector2.Dot( GetVelocity(), GetUpVector() );
			// A strict comparison means a velocity of exactly zero at the top of an arc is not
			// counted as descending, so the peak height is not tracked while the sheep is
			// stationary.
			if (invGravityDot < 0)	//NB DELIBERATE STRICT LESS THAN ZERO!
			{
				// Zero means no peak has been recorded yet, because PreJumping, SuperSheepFlyUp
				// and the fly-down stop reset it to zero. A sheep actually resting at y = 0 would
				// also read as unset here.
				if (m_JumpPeakY == 0.0f)	// just in case the sheep falls straight over an edge (and didn't setup a jumpPeakY in Jumping state)
				{
					m_JumpPeakY = transform.position.y;
				}
				if (!m_IsPrawning)
				{
					if (transform.position.y > m_JumpPeakY)
					{
						m_JumpPeakY = transform.position.y;
					}
					float jumpDist = m_JumpPeakY - transform.position.y;
					// Once the drop from the tracked peak exceeds 7.05 units, the sheep is marked
					// as prawning. Landing while prawning kills it unless it has the SuperSheep
					// ability.
					if (jumpDist > 7.05f)
					{
						PlayAnimation( "Prawn" );
						m_IsPrawning = true;
					}
				}
			}
		}
		
		// Check for super sheep flying up a wall
		if (m_SuperSheepFlying)
		{
			ApplyWallFlyImpulse();
			
			bool hitSheepForward = false;
			
			Vector2 origin = new Vector2( transform.position.x, transform.position.y );
			Vector2 start = origin + GetRelativeOffset( new Vector2( 0.5f * m_CollisionWidth, 0.5f * m_CollisionHeight ) );
			Vector2 end = origin + GetRelativeOffset( new Vector2( 0.5f * m_CollisionWidth, 1.0f * m_CollisionHeight ) );
			Vector2 dir = end - start;
				
			RaycastHit2D rayCheck = CastRay( start, dir, dir.magnitude, true, 0.0f );
			
			// Anything above in front of the sheep stops the wall riding
			if (rayCheck && rayCheck.collider)
			{
				hitSheepForward = true;
			}
			else
			{
				// and the same check above and behind the sheep
				start = origin + GetRelativeOffset( new Vector2( -0.5f * m_CollisionWidth, 0.5f * m_CollisionHeight ) );
				end = origin + GetRelativeOffset( new Vector2( -0.5f * m_CollisionWidth, 1.0f * m_CollisionHeight ) );
				dir = end - start;
					
				rayCheck = CastRay( start, dir, dir.magnitude, true, 0.0f );
				
				if (rayCheck && rayCheck.collider)
				{
					hitSheepForward = true;
				}
			}
			
			// If a ray hit, and we are still flying the way we started, stop, drop and turn around immediately
			if (hitSheepForward && (m_SuperSheepFlyingDirection == m_FacingDirection))
			{
				FlipFacingDirection();
				m_SuperSheepFlying = false;
				SetVelocity( Vector2.zero );
				PlayAnimation( "FlyDown" );
				return;
			}
			
			// When a fly in trigger is hit, look for a gap to fly into
			if (IsTriggerFlagSet( TriggerFlags.FlyIn ))
			{
				// Detect if there is a gap to fly through if we also position the sheep at the current height of the fly through gap!
				start = origin + GetRelativeOffset( new Vector2( 0.0f, -m_CollisionHeight/2.0f ) );
				end = origin + GetRelativeOffset( new Vector2( 0.3f + m_CollisionWidth/2.0f, -m_CollisionHeight/2.0f ) );
				dir = end - start;
				
				rayCheck = CastRay( start, dir, dir.magnitude, true, 3.0f );
				
				if (!rayCheck || !rayCheck.collider)
				{
					start = end;
					end = start + GetRelativeOffset( new Vector2( 0.0f, -m_CollisionHeight*0.5f ) );
					dir = end - start;
					
					RaycastHit2D downCheck = CastRay( start, dir, dir.magnitude, true, 3.0f );
					// A missed ray counts as open space to the full probe length. The gap is then
					// the distance between the blocking points, or the probe ends, above and below
					// the point just in front.
					float lowestGapPos = (downCheck && downCheck.collider) ? downCheck.point.y : end.y;
					
					end = start + GetRelativeOffset( new Vector2( 0.0f, m_CollisionHeight ) );
					dir = end - start;
					
					RaycastHit2D upCheck = CastRay( start, dir, dir.magnitude, true, 3.0f );
					float highestGapPos = (upCheck && upCheck.collider) ? upCheck.point.y : end.y;
					
					float minGap = m_CollisionHeight + 0.1f;
					Log.DebugOut( "Sheep::FixedUpdateState_FallingJumping - gap = " + Mathf.Abs( highestGapPos - lowestGapPos ) + " and minGap is = " + minGap );
					
					// The sheep fits only if the gap is taller than its collider plus 0.1. It is
					// then centred vertically in the gap.
					if (Mathf.Abs( highestGapPos - lowestGapPos ) > minGap)
					{
						transform.position = new Vector2( start.x, (highestGapPos + lowestGapPos)*0.5f );
						SetVelocity( Vector2.zero );
						SetState( State.Walking );
						return;
					}
				}
			}
		}
		
		// Cap sheep falling/jumping velocity at world max limit
		Vector2 velocity = GetVelocity();
		float maxVelocityMagnitude = m_SuperSheepFlying ? 30.0f : 30.0f;
		if (velocity.sqrMagnitude > maxVelocityMagnitude*maxVelocityMagnitude)
		{
			velocity.Normalize();
			// Clamping keeps the direction but limits speed. Example: a velocity of (40, -30) has
			// magnitude 50 and becomes (24, -18). The same 30.0 limit applies whether or not the
			// sheep is wall flying.
			velocity *= maxVelocityMagnitude;
			SetVelocity( velocity );
		}
	}
	
	private void FixedUpdateState_PreJumping()
	{
		// Lets the jump impulse take effect for one physics step before switching to Jumping
		SetState( State.Jumping );
	}

	private void FixedUpdateState_Halted()
	{
		// Reset halted animation to change it, if the current animation has finished
		if (Time.time > m_CurrentAnimationWaitTime)
		{
			PlayAnimation( m_HaltAnimationNames[Random.Range( 0, m_HaltAnimationNames.Length )] );
		}

		State followupState = State.Invalid;

		// Halt removed on sheep, follow up with walk
		if (!DoesHaveAbility( AbilityFlags.Halt ))
		{
			followupState = State.Walking;
		}

		// Check to see if still pinned in place!
		if (m_PinnedInPlace)
		{
			// The pin is lost if the carrier is gone or disabled, or if it is a sheep that has
			// started walking again.
			if (m_ObjectBelow == null || !m_ObjectBelow.activeSelf)
			{
				followupState = State.Falling;
			}
			else
			{
				Sheep sheepBelow = m_ObjectBelow.GetComponent<Sheep>();
				if (sheepBelow != null && sheepBelow.m_State == State.Walking)
				{
					followupState = State.Falling;
				}
			}
		}

		// Landscape above colliding, don't need check for landscape below since pinned, or for other blocking sheep
		if (IsCollisionFlagSet( CollisionFlags.LandscapeAbove ))
		{
			followupState = State.Walking;
		}

		// Do we have a follow up state
		if (followupState != State.Invalid)
		{
			m_PinnedInPlace = false;
			SetState( followupState );
		}
	}

	private void FixedUpdateState_SteppingUp()
	{
		// SteppingUp ends either by rising above the stored clearance point, which places the
		// sheep on top of the step, or by starting to fall, which flips its direction and switches
		// to Falling.
		if (transform.position.y > m_ObstacleClearancePos.y)
		{
			Vector2 relativeHorizontalClearance = GetRelativeOffset( new Vector2( 0.4f, 0.0f ) );
			//reposition sheep on top of the step
			transform.position = new Vector2( transform.position.x + relativeHorizontalClearance.x, transform.position.y + relativeHorizontalClearance.y );
			SetVelocity( Vector2.zero );
			SetState( State.Walking );
		}
		else if (Vector2.Dot( GetVelocity(), Vector2.up ) < -float.Epsilon)
		{
			// If sheep is falling back down from failed step up, set it to Falling state, and swap its walk direction.
			FlipFacingDirection();
			SetState( State.Falling );
		}
	}
	private void FixedUpdateState_SuperSheepFlyUp()
	{
		ApplyWallFlyImpulse();
		
		// Climbing continues while ground contact lasts. Once the sheep leaves the floor it
		// switches to Jumping, where m_SuperSheepFlying keeps the wall impulse going.
		if (!IsCollisionFlagSet( CollisionFlags.LandscapeBelow ) && !IsCollisionFlagSet( CollisionFlags.SheepHaltedBelow ))
		{
			SetState( State.Jumping );
		}
	}
	
	private void FixedUpdateState_Blasted()
	{
		// Landed on ground (land/sheepHalted)
		Vector2 velocity = GetVelocity();
		if (IsCollisionFlagSet( CollisionFlags.LandscapeBelow ) || IsCollisionFlagSet( CollisionFlags.SheepHaltedBelow ))
		{
			// Stop once impact is down to a walking pace
			if (velocity.sqrMagnitude < 1.2f*1.2f)
			{
				SetState( State.Walking );
				return;
			}
		}
		
		// Follow velocity vector downwards
		if (Vector2.Dot( velocity, GetUpVector() ) < -float.Epsilon)
		{
			SetState( State.Falling );
			return;
		}
	}
	
	private void FixedUpdateState_Exploding()
	{
		// The Explode clip's length, set by PlayAnimation, is the fuse. When it ends the explosion
		// is created and the sheep is disabled.
		if (Time.time > m_CurrentAnimationWaitTime)
		{
			Log.DebugOut( "Sheep Killed - Exploded" );
			ExplosionMan.Instance.CreateExplosion( this, SheepMan.Instance.GetExplosionEffectType() );
			SetState( State.Dead );
		}
	}
	
	private void FixedUpdateState_Dead()
	{
		// Sheep is disabled
	}
	
	private void FixedUpdateState_Exiting()
	{
		Vector2 vectorToExit = m_ExitObject.GetVectorToExit( transform.position );
		Vector2 currentVectorToExit = vectorToExit.normalized;
		
		// If the direction to the exit has turned around, the sheep has moved past the exit point, so it has exited
		if (Vector2.Dot( m_InitialExitFromNormDir, currentVectorToExit ) < 0.0f)
		{
			SetState( State.Exited );
			return;
		}
		
		if (m_SheepMesh)	//scale down by up to 40% when exiting
		{
			float currentExitDistSq = m_ExitObject.GetSqrDistanceToExit( transform.position );
			// This assumes the starting distance is non-zero. Example: at a quarter of the
			// starting squared distance the ratio is 0.25, clamped up to 0.6. LateUpdate then
			// applies m_NormalScale, and the x component is negated to keep the mesh's mirrored
			// orientation.
			float scaleFactor = Mathf.Clamp( currentExitDistSq/m_InitialExitFromDistanceSq, 0.6f, 1.0f );
			m_NormalScale = new Vector3( -scaleFactor, scaleFactor, scaleFactor );
		}
		
		// The vector to the exit is added every step without normalising, so the pull is stronger
		// the further away the sheep is.
		ApplyImpulse( vectorToExit );
	}
	
	private void FixedUpdateState_Exited()
	{
		// Sheep is disabled after reaching the exit
	}
	

	
	private bool IsInBounds()
	{
		if (LevelBoundsMan.Instance == null)
		{
			// No level bounds, so always in bounds
			return true;
		}
		
		// Only vertical bounds are checked.
		return ( transform.position.y >= LevelBoundsMan.Instance.MinY && transform.position.y <= LevelBoundsMan.Instance.MaxY );
	}
	
	private void SetFacingDirection( FacingDirection newDirection )
	{
		if (newDirection != m_FacingDirection)
		{
			// Negating the x scale mirrors the whole sheep. Halted trigger children are mirrored
			// separately in local space as well.
			transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
			
			// Flip all the halted trigger child positions around in the local x-axis too
			if (m_HaltedTriggers != null)
			{
				foreach (GameObject haltedTrigger in m_HaltedTriggers)
				{
					haltedTrigger.transform.localPosition = new Vector3( -haltedTrigger.transform.localPosition.x, haltedTrigger.transform.localPosition.y, haltedTrigger.transform.localPosition.z );
				}
			}
			
			m_FacingDirection = newDirection;
			m_LandscapeBelowNormal = GetForwardVector();
		}
	}
	
	private void FlipFacingDirection()
	{
		FacingDirection newDirection = ( m_FacingDirection == FacingDirection.Left ) ? FacingDirection.Right : FacingDirection.Left;
		SetFacingDirection( newDirection );
	}
	
	private Vector2 GetUpVector()
	{
		return Vector2.up;
	}
	
	private Vector2 GetForwardVector()
	{
		return new Vector2( (m_FacingDirection == FacingDirection.Left) ? -1.0f : 1.0f, 0.0f );
	}
	
	private Vector2 GetRelativeOffset( Vector2 offset )
	{
		offset.x *= GetForwardVector().x;
		offset.y *= GetUpVector().y;
		return offset;
	}
	
	private Vector2 GetWalkVelocity()
	{
		// This rotates the floor normal clockwise by 90 degrees into a tangent. Example: a flat
		// normal (0,1) gives (1,0). Left-facing sheep get the flipped direction.
		Vector2 walkVelocity = new Vector2( m_LandscapeBelowNormal.y, -m_LandscapeBelowNormal.x );
		
		// If walking the wrong way on a wall, or under a ceiling eg due to
		// super-cape flinging around, then restore facing direction of velocity
		if ((m_FacingDirection == FacingDirection.Left && walkVelocity.x > 0.0f) ||
			(m_FacingDirection == FacingDirection.Right && walkVelocity.x < 0.0f))
		{
			walkVelocity.x = -walkVelocity.x;
			walkVelocity.y = -walkVelocity.y;
		}
		
		// The result is the walk speed of 2.5 units per second along the surface.
		return walkVelocity*2.5f;
	}
	
	private void ApplyWallFlyImpulse()
	{
		// This is the wall tangent, flipped so it points upward. The -0.1 times the normal term
		// presses the sheep into the wall so that contact is kept while climbing.
		Vector2 wallClimbVelocity = new Vector2( m_LandscapeForwardNormal.y, -m_LandscapeForwardNormal.x );
		
		// Make sure the climb velocity points upwards
		if (wallClimbVelocity.y < 0.0f)
		{
			wallClimbVelocity.x = -wallClimbVelocity.x;
			wallClimbVelocity.y = -wallClimbVelocity.y;
		}
		
		wallClimbVelocity -= m_LandscapeForwardNormal*0.1f;

		Vector2 velocityAndForce = wallClimbVelocity * 1.0f;
		ApplyImpulse( velocityAndForce );
	}
	
	private void SetVelocity( Vector2 newVelocity )
	{
		if (rigidbody2D != null)
		{
			rigidbody2D.velocity = newVelocity;
		}
	}
	
	private Vector2 GetVelocity()
	{
		if (rigidbody2D != null)
		{
			return rigidbody2D.velocity;
		}
		return Vector2.zero;
	}
	
	private void ApplyImpulse( Vector2 impulse )
	{
		if (rigidbody2D != null)
		{
			rigidbody2D.velocity += impulse;
		}
	}
	
	private bool IsAnimationPlaying()
	{
		if (m_SheepMesh != null)
		{
			return m_SheepMesh.animation.isPlaying;
		}
		return false;
	}
	
	private void PlayAnimation( string name )
	{
		if (m_SheepMesh != null && name != m_CurrentAnimationName)
		{
			m_SheepMesh.animation.Play( name );
			m_CurrentAnimationName = name;
			// The stored value is the time when the clip will end. It is unchanged when the same
			// name is requested again.
			m_CurrentAnimationWaitTime = Time.time + m_SheepMesh.animation.GetClip( name ).length;
		}
	}
	
	private RaycastHit2D CastRay( Vector2 origin, Vector2 direction, float length, bool bShow = false, float showDuration = 0.0f )
	{
		// Normalize direction if it's not already normalized
		if (direction.sqrMagnitude != 1.0f)
		{
			direction.Normalize();
		}
		
		// Draw line in debug builds
		if (Debug.isDebugBuild && bShow)
		{
			Debug.DrawRay( new Vector3( origin.x, origin.y, 0.0f ),
							new Vector3( direction.x, direction.y, 0.0f ) * length,
							Color.red,
							showDuration,
							false );
		}
		
		// Sheep and formation colliders are excluded from every probe, and so is the IgnoreRaycast
		// layer. Sheep on SheepHalted are still hit.
		int layerMask = 1 << LayerMask.NameToLayer( "Sheep" ) | 1 << LayerMask.NameToLayer( "FormationCollider" );
		return Physics2D.Raycast(origin, direction, length, ~(layerMask | Physics2D.IgnoreRaycastLayer));
	}
	
	private void SetCollisionFlag( CollisionFlags flag )
	{
		m_CollisionFlags |= flag;
	}
	
	private void UnsetCollisionFlag( CollisionFlags flag )
	{
		m_CollisionFlags &= ~flag;
	}
	
	private bool IsCollisionFlagSet( CollisionFlags flag )
	{
		return ( (m_CollisionFlags & flag) != 0 );
	}
	
	private void SetTriggerFlag( TriggerFlags flag )
	{
		m_TriggerFlags |= flag;
	}
	
	private void UnsetTriggerFlag( TriggerFlags flag )
	{
		m_TriggerFlags &= ~flag;
	}
	
	private bool IsTriggerFlagSet( TriggerFlags flag )
	{
		return ( (m_TriggerFlags & flag) != 0 );
	}
	
	private void SetAbilityFlag( AbilityFlags flag )
	{
		m_AbilityFlags |= flag;
	}
	
	private void UnsetAbilityFlag( AbilityFlags flag )
	{
		m_AbilityFlags &= ~flag;
	}
	
	private bool IsAbilityFlagSet( AbilityFlags flag )
	{
		return ( (m_AbilityFlags & flag) != 0 );
	}
}
