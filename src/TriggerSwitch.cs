/*
 * A 2D trigger switch that turns on while a collider tagged Sheep, Floor or PObject overlaps it
 * and sends on and off events to the ITriggerable components of the configured destinations. Start
 * pairs each destination's settings with its ITriggerable components and adds a non-looping
 * AudioSource. OnTriggerStay2D records a qualifying collider during each physics step. FixedUpdate
 * then switches on, or, for a Constant switch, switches off once no overlap was recorded, and
 * clears the record. In Unity's order FixedUpdate runs before that step's trigger callbacks, so it
 * always acts on the previous step's overlap.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Flockers/In-game/TriggerSwitch")]
public class TriggerSwitch : MonoBehaviour 
{
	/// <summary>
	/// OneShot disables the collider after the first switch-on, so it stays on for good; Constant
	/// switches off on the first physics step with no overlap.
	/// </summary>
	[Header("Settings")]
	[Tooltip("One shot = trigger the first time only\nConstant = always trigger when the switch is turned on or off ")]
	public SwitchType m_type;

	[Header("What to trigger")]
	[Tooltip("Objects to trigger when this switch is turned on/off. These objects MUST be objects that implement ITriggerable (e.g. a MotorState)")]
	public DestinationObject[]	m_destinationObjects;
	
	[Header("Render")]
	public Sprite m_offSprite;
	public Sprite m_onSprite;
			
	[Header("Audio")]
	public AudioClip m_aduioClipOn;
	public AudioClip m_aduioClipOff;
			
	private SpriteRenderer m_spriteRenderer;
	private BoxCollider2D m_collider;
	/// <summary>
	/// The last qualifying collider reported since the previous FixedUpdate; null means nothing
	/// qualifying overlapped.
	/// </summary>
	private Collider2D m_triggeredBy;
	private AudioSource m_audio;
		
	/// <summary>
	/// Holds only destinations that had at least one ITriggerable component.
	/// </summary>
	private List<TriggerableObject> m_triggers = new List<TriggerableObject>();
	private SwitchState m_currentState = SwitchState.Off;

	void Start()
	{
		//Gather all the triggerable objects with their corresponding state names
		foreach( DestinationObject dest in m_destinationObjects )
		{
			Component[] components = dest.m_objectToTrigger.GetComponents<Component>();
						
			TriggerableObject triggerable = new TriggerableObject();
			triggerable.triggerOnType = dest.m_triggerOnType;
			triggerable.triggerOnStateName = dest.m_triggerOnStateName;
			triggerable.triggerOffType = dest.m_triggerOffType;
			triggerable.triggerOffStateName = dest.m_triggerOffStateName;
						
			// Every ITriggerable component on the object is collected, so one destination can
			// drive several components.
			foreach( Component component in components )
			{
				if( component is ITriggerable )
				{
					triggerable.objects.Add( component as ITriggerable );
				}
			}
			
			// A destination with no ITriggerable component is dropped without notice.
			if( triggerable.objects.Count > 0 )
			{
				m_triggers.Add( triggerable );
			}
		}

		m_collider 			= GetComponent<BoxCollider2D>();
		m_spriteRenderer 	= GetComponent<SpriteRenderer>();
		m_triggeredBy 		= null;
		
		// Shows the off sprite from the start.
		setState( SwitchState.Off );
		
		// The AudioSource is added at runtime and never plays on awake or loops; its clip is
		// swapped for each on or off event.
		m_audio = gameObject.AddComponent( "AudioSource" ) as AudioSource;
		m_audio.clip 		= null;
		m_audio.playOnAwake = false;
		m_audio.loop 		= false;
	}
	
	void FixedUpdate()
	{
		if( m_triggeredBy != null )
		{
			// Only the change from off to on acts; while the switch is already on, further
			// overlaps do nothing.
			if( m_currentState == SwitchState.Off )
			{
				setState( SwitchState.On );
				
				foreach( TriggerableObject obj in m_triggers )
				{
					obj.trigger( SwitchState.On, m_triggeredBy );
				}
				
				// Skipped when there is no BoxCollider2D. With the collider disabled no more stay
				// callbacks arrive, and the off branch needs Constant, so a OneShot switch stays
				// on.
				if( m_type == SwitchType.OneShot && m_collider )
				{
					m_collider.enabled = false;
				}
				
				if( m_aduioClipOn != null )
				{
					m_audio.clip = m_aduioClipOn;
				 	m_audio.Play();
				}
				else
				{
					// Without an on clip, any sound still playing is stopped instead.
					m_audio.Stop();
				}
			}				
		}
		else if( m_type == SwitchType.Constant && m_currentState == SwitchState.On )
		{
			setState( SwitchState.Off );
			
			foreach( TriggerableObject obj in m_triggers )
			{
				obj.trigger( SwitchState.Off, m_triggeredBy );
			}
			
			if( m_aduioClipOff != null )
			{
				m_audio.clip = m_aduioClipOff;
				m_audio.Play();
			}
			else
			{
				m_audio.Stop();
			}
		}
		
		// Cleared every step, so a Constant switch stays on only while OnTriggerStay2D keeps
		// reporting an overlap.
		m_triggeredBy = null;
	}
	
	/// <summary>
	/// Enter and exit do nothing; the switch state follows OnTriggerStay2D alone.
	/// </summary>
	void OnTriggerEnter2D( Collider2D other )
	{
	}
	
	void OnTriggerStay2D( Collider2D other )
	{
		if( !isTriggerableBy( other ) )
		{
			return;
		}
		
		// When several colliders qualify in one step, the last one reported is kept.
		m_triggeredBy = other;
	}
	
	void OnTriggerExit2D( Collider2D other )
	{
	}
	
	/// <summary>
	/// The sprite changes only when both the renderer and the matching sprite exist; any value
	/// other than On is treated as Off.
	/// </summary>
	private void setState( SwitchState state )
	{
		switch( state )
		{
		case SwitchState.On:
			{								
				m_currentState = SwitchState.On;
				
				if( m_spriteRenderer && m_onSprite )
				{
					m_spriteRenderer.sprite = m_onSprite;	
				}
			}
			break;
		case SwitchState.Off:
		default:
			{
				m_currentState = SwitchState.Off;
				
				if( m_spriteRenderer && m_offSprite )
				{
					m_spriteRenderer.sprite = m_offSprite;
				}				
			}
			break;
		}
	}
	
	private bool isTriggerableBy( Collider2D other )
	{
		// Only these three tags can press the switch; every other collider is ignored.
		if( other.gameObject.CompareTag( "Sheep" ) || other.gameObject.CompareTag( "Floor" ) || other.gameObject.CompareTag( "PObject" ) )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Inspector settings for one target. The state names are used only when the matching type is
	/// TriggerState.
	/// </summary>
	[System.Serializable]
	public struct DestinationObject
	{
		[Header("Object")]
		[Tooltip("Name of the object. ( Optional and for inspector display only )")]
		public string m_name;
		[Tooltip("Object to trigger when this switch is turned on/off. This object MUST be an object that implements ITriggerable (e.g. a MotorState)")]
		public GameObject m_objectToTrigger;

		[Header("When Switched On")]
		[Tooltip("TriggerState = set a state on the destination object \nPause = pause the destination object \nResume = resume the detination object")]
		public DestinationTriggerType m_triggerOnType;
		[Tooltip("State name to set on the destination object when the switch is turned on ( only used if type = 'TriggerState' )")]
		public string m_triggerOnStateName;
		
		[Header("When Switched Off")]
		[Tooltip("TriggerState = set a state on the destination object \nPause = pause the destination object \nResume = resume the detination object")]
		public DestinationTriggerType m_triggerOffType;
		[Tooltip("State name to set on the destination object when the switch is turned off ( only used if type = 'TriggerState' )")]
		public string m_triggerOffStateName;
	}
	
	public enum DestinationTriggerType
	{
		TriggerState,
		Pause,
		Resume
	};
	
	public enum SwitchType
	{
		OneShot,
		Constant
	}
	
	private enum SwitchState
	{
		On,
		Off
	}
	
	/// <summary>
	/// Runtime pairing of one destination's on and off settings with its ITriggerable components.
	/// </summary>
	private class TriggerableObject
	{
		public DestinationTriggerType triggerOnType;
		public string triggerOnStateName;
		public DestinationTriggerType triggerOffType;
		public string triggerOffStateName;
		public List<ITriggerable> objects = new List<ITriggerable>();
					
		/// <summary>
		/// For On, each object gets Pause, Resume or TriggeredEnter with the on-state name; for
		/// Off, it gets Pause, Resume or TriggeredExit with the off-state name. For example, with
		/// on type TriggerState and name "Open", switching on calls TriggeredEnter("Open",
		/// collider).
		/// </summary>
		public void trigger( SwitchState state, Collider2D theCollider )
		{
			foreach( ITriggerable obj in objects )		
			{
				if( state == SwitchState.On )
				{
					switch( triggerOnType )
					{
					case DestinationTriggerType.Pause:
						obj.Pause( theCollider );
						break;
					case DestinationTriggerType.Resume:
						obj.Resume( theCollider );
						break;
					case DestinationTriggerType.TriggerState:
						obj.TriggeredEnter( triggerOnStateName, theCollider );
						break;
					}
				}
				else if( state == SwitchState.Off )
				{
					switch( triggerOffType )
					{
					case DestinationTriggerType.Pause:
						obj.Pause( theCollider );
						break;
					case DestinationTriggerType.Resume:
						obj.Resume( theCollider );
						break;
					case DestinationTriggerType.TriggerState:
						obj.TriggeredExit( triggerOffStateName, theCollider );
						break;
					}
				}				
			}
		}
	}
}
