using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Flockers/In-game/BaseSwitch")]
public class BaseSwitch : MonoBehaviour
{
	public enum switchColor
	{
		Red,
		Green,
		Yellow,
		Blue
	};
		
	public enum SwitchType
	{
		OneShot,			// Switch when activated
		Constant			// Switch while activated
	};

	[Header("Settings")]
	public switchColor m_switchColor;
	[Header("Settings")]
	public SwitchState m_StartState = SwitchState.Off;
	
	[Header("ButtonMeshes")]
	public GameObject[] m_ButtonMeshes;
	[HideInInspector]
	public GameObject m_Mesh;

	[Header("Lights")]
	public GameObject[] m_Lights;
	[Range(0.0f, 1.0f)]
	public float m_AudioClipOnVolume = 1.0f;
	[Range(0.0f, 1.0f)]
	public float m_AudioClipOffVolume = 1.0f;

	private bool m_bLightsOn;
	
#region // rules for when to trigger another object
	public enum DestinationTriggerType
	{
		TriggerState,			// Trigger the destination object by setting a state name
		Pause,					// Pause the destination object ( saves state )
		Resume					// Resume the destination object
	};
	
	[Header("What to trigger")]
	[Tooltip("Objects to trigger when this switch is turned on/off. These objects MUST be objects that implement ITriggerable (e.g. a MotorState)")]
	public DestinationObject[] m_destinationObjects;
	
	[System.Serializable]
	public struct DestinationObject							// define the contents of the array
	{
		[Tooltip("Name of the object. ( Optional and for inspector display only )")]
		[Header("Object")]
		public string m_name;
		
		[Tooltip("Object to trigger when this switch is turned on/off. This object MUST be an object that implements ITriggerable (e.g. a MotorState)")]
		public GameObject		m_objectToTrigger;	// gameobject we are toggling
		
		[Tooltip("TriggerState = set a state on the destination object \nPause = pause the destination object \nResume = resume the detination object")]
		[Header("When Switched On")]
		
		public DestinationTriggerType m_triggerOnType;			// what to do to the object when switched on
		
		[Tooltip("State name to set on the destination object when the switch is turned on ( only used if type = 'TriggerState' )")]
		public string m_triggerOnStateName;						// name of the state to trigger when switched on
		
		[Tooltip("TriggerState = set a state on the destination object \nPause = pause the destination object \nResume = resume the detination object")]
		[Header("When Switched Off")]
		public DestinationTriggerType m_triggerOffType;			// what to do to the object when switched off
		
		[Tooltip("State name to set on the destination object when the switch is turned off ( only used if type = 'TriggerState' )")]
		public string m_triggerOffStateName;						// name of the state to trigger when switched off
	};
#endregion

#region // runtime settings data
	private List<TriggerableObject> m_triggers = new List<TriggerableObject>();
	
	private class TriggerableObject
	{
		public DestinationTriggerType triggerOnType;			// what to do to the object when switched on
		public string triggerOnStateName;						// name of the state to trigger when switched on
		
		public DestinationTriggerType triggerOffType;			// what to do to the object when switched off
		public string triggerOffStateName;						// name of the state to trigger when switched off
		
		public List<ITriggerable> objects = new List<ITriggerable>();
		
		/// <summary>
		/// Pause and Resume ignore the state names. Only TriggerState passes the on or off name.
		/// </summary>
		public void trigger(SwitchState state, Collider2D theCollider)	// trigger our affected objects
		{
			foreach(ITriggerable theObject in objects)				// send to all listed objects
			{
				if(state == SwitchState.On)							// on trigger
				{
					switch(triggerOnType)
					{
					case DestinationTriggerType.Pause:	 theObject.Pause(theCollider);						break;
					case DestinationTriggerType.Resume:	 theObject.Resume(theCollider);						break;
					case DestinationTriggerType.TriggerState: theObject.TriggeredEnter(triggerOnStateName, theCollider);	break;
					}
				}
				else if(state == SwitchState.Off)					// off trigger
				{
					switch(triggerOffType)
					{
					case DestinationTriggerType.Pause:		theObject.Pause(theCollider);						break;
					case DestinationTriggerType.Resume:		theObject.Resume(theCollider);						break;
					case DestinationTriggerType.TriggerState: theObject.TriggeredExit(triggerOffStateName, theCollider);	break;
					}
				}
 
			}
		}
	};
#endregion

	private SwitchState m_currentState = SwitchState.Off;
	protected SwitchType m_type;
	private BoxCollider2D m_collider = null;
	
	private Collider2D m_triggeredBy = null;
	private int m_IdleCount = 0;
	[Header("Audio")]
	public AudioClip m_audioClipOn;
	public AudioClip m_audioClipOff;
	private AudioSource m_audio;

	public virtual void Start()
	{
		foreach(DestinationObject destination in m_destinationObjects)	// setup our affected objects
		{
			// get all interfaces
			Component[] components = destination.m_objectToTrigger.GetComponents<Component>();
			
			// new affected object, with the events to fire & object to toggle
			TriggerableObject affected = new TriggerableObject() { triggerOnType = destination.m_triggerOnType, triggerOnStateName = destination.m_triggerOnStateName,
															   	   triggerOffType = destination.m_triggerOffType, triggerOffStateName = destination.m_triggerOffStateName };

			// gather up all the components which implement ITriggerable, and save them in our ITriggerableItem
			foreach (Component component in components)
			{
				if (component is ITriggerable)
				{
					affected.objects.Add(component as ITriggerable);
				}
			}

			// anything to send?
			if (affected.objects.Count > 0)
			{
				// We found atleast one ITriggerable interface
				// add it to our class so we can trigger it later
				m_triggers.Add(affected);
			}
		}
		
		m_collider = GetComponent<BoxCollider2D>();
		
		m_triggeredBy = null;
		
		OnChangeSwitchType();
		
		// The state is forced Off first, so a switch that starts On goes through the On setup
		// below.
		setState(SwitchState.Off);
		
		m_audio = base.gameObject.AddComponent("AudioSource") as AudioSource;
		m_audio.clip = null;
		m_audio.playOnAwake = false;
		m_audio.loop = false;

		// Start the positions depends on the state
		if (m_StartState == SwitchState.On)
		{
			foreach(TriggerableObject theTrigger in m_triggers)			// send triggers to all objects
			{
				// No collider has touched the switch yet, so targets receive a null collider.
				theTrigger.trigger(SwitchState.On, m_triggeredBy);
			}
			
			if (m_type == SwitchType.OneShot && m_collider)
			{
				m_collider.enabled = false;							// disable collider
			}

			if (m_type == SwitchType.OneShot)
			{
				// Jumps the animation to its last frame, so the switch appears already flipped
				// without playing it.
				m_Mesh.animation["ToRight"].enabled = true;								// animate the mesh
				m_Mesh.animation["ToRight"].normalizedTime = 1f;
			}
			else if (m_type == SwitchType.Constant)
			{
				m_Mesh.animation["On"].enabled = true;									// animate the mesh
				m_Mesh.animation["On"].normalizedTime = 1f;
			}

			foreach (GameObject Light in m_Lights)
			{
				Light.SetActive(true);
				m_bLightsOn = true;
			}

			// The switch counts as held, so FixedUpdate does not fire again. A Constant switch is
			// still released once the idle count runs out.
			m_triggeredBy = m_collider;								// assign the collder
			setState(SwitchState.On);								// set the initial state
		}
	}
	
	void FixedUpdate()
	{
		// OnTriggerStay2D refreshes this every physics step while something qualifying touches the
		// switch.
		if(m_triggeredBy != null)									// have we been triggered?
		{
			if(m_currentState != SwitchState.On)					// haven't already switched
			{
				setState(SwitchState.On);							// switch it ON
				
				foreach(TriggerableObject theTrigger in m_triggers)	// send triggers to all objects
				{
					theTrigger.trigger(SwitchState.On, m_triggeredBy);
				}
				
				if (m_type == SwitchType.OneShot && m_collider)
				{
					// With its collider off, a OneShot switch can no longer be triggered, and the
					// off branch below excludes it, so it stays On.
					m_collider.enabled = false;						// also disable the collider, we've flipped it ON
				}
				
				if(m_type == SwitchType.OneShot)
				{
					PlayAnimation("ToRight");
				}
				else if(m_type == SwitchType.Constant)
				{
					PlayAnimation("On");
				}

				if(m_audioClipOn != null)
				{
					m_audio.clip = m_audioClipOn;
					m_audio.volume = m_AudioClipOnVolume;
					m_audio.Play();
				}
				else
				{
					m_audio.Stop();
				}

			}
		
			// This is checked on every step while the switch is held, not only on the step it
			// flips.
			if(m_triggeredBy.tag.CompareTo("Sheep") == 0)
			{
				AchievementsMan.Instance.SheepHitSwitch = true;
			}
		}
		else if(m_type != SwitchType.OneShot && m_currentState != SwitchState.Off)		// if we're not a oneshot and haven't switched off, then switch off
		{
			setState(SwitchState.Off);
	
			foreach(TriggerableObject theTrigger in m_triggers)			// send triggers to all objects
			{
				theTrigger.trigger(SwitchState.Off, m_triggeredBy);
			}

			if(m_type == SwitchType.OneShot)
			{
				PlayAnimation("ToLeft");
			}
			else if(m_type == SwitchType.Constant)
			{
				PlayAnimation("Off");
			}

			foreach (GameObject Light in m_Lights)
			{
				Light.SetActive(false);
				m_bLightsOn = false;
			}

			if(m_audioClipOff != null)
			{
				m_audio.clip = m_audioClipOff;
				m_audio.volume = m_AudioClipOffVolume;
				m_audio.Play();
			}
			else
			{
				m_audio.Stop();
			}

		}
		
		if(m_currentState == SwitchState.On)
		{
			// Lights come on only after the flip animation finishes, unless they are already lit.
			if(!m_bLightsOn && (!IsPlayingAnimation()))
			{
				foreach (GameObject Light in m_Lights)
				{
					Light.SetActive(true);
					m_bLightsOn = true;
				}
			}
		}

		// we reset the trigger if m_idleCount exceeds a certain number in consecutive frames

		if(++m_IdleCount > 4)														// nothing touching for 4 consecutive frames?
			m_triggeredBy = null;
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
	}
	
	void OnTriggerStay2D(Collider2D other)
	{
		// Only objects tagged Sheep, Floor or PObject can press the switch.
		if(isTriggerableBy(other) == false)										// which objects can trigger us
			return;
		
		m_triggeredBy = other;													// set the trigger details
		
		m_IdleCount = 0;														// reset the idle count
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
	}

	protected virtual void OnChangeSwitchType()
	{
		// handle switch changing type
	}

	public enum SwitchState
	{
		On,
		Off
	};
	
	void setState(SwitchState state)
	{
		switch(state)
		{
		// Any value other than On is treated as Off.
		case SwitchState.Off: default:	m_currentState = SwitchState.Off;	break;
		case SwitchState.On:			m_currentState = SwitchState.On; 	break;
		}
	}
	
	bool isTriggerableBy(Collider2D other)
	{
		// any characters or crates can set this off
		if(other.gameObject.CompareTag("Sheep") || other.gameObject.CompareTag("Floor") || other.gameObject.CompareTag("PObject"))
		{
			return true;
		}
		return false;
	}

	void PlayAnimation(string name)	// just a helper function ti play an animation on the mesh
	{
		if(m_Mesh != null)
		{
			// Stop first so that a running animation is cut off, not left playing alongside the
			// new one.
			m_Mesh.animation.Stop();
			m_Mesh.animation.Play(name);
		}
	}

	bool IsPlayingAnimation()	// just a helper function to check whether the mesh is animating
	{
		if(m_Mesh != null)
		{
			return(m_Mesh.animation.isPlaying);
		}
		return(false);
	}
};
