using UnityEngine;

/// <summary>
/// Attach to any gameobject to allow it to transition in and out of the HUD from the provide direction
/// </summary>

[AddComponentMenu("Flockers/Frontend/Setup/Transition")]
public class UITransition : MonoBehaviour
{
	/// <summary>
	/// Direction a menu item can appear from
	/// </summary>
	public enum FromDirection
	{
		Left,
		Right,
		Top,
		Bottom,
		None,
	}
	
	/// <summary>
	/// State the transition is in
	/// </summary>
	public enum TransitionState
	{
		kPS_Hidden,
		kPS_Hidding,
		kPS_Shown,
		kPS_Showing,
	};

	[HeaderAttribute("General")]
	/// <summary>
	/// Direction we want the object to appear when shown
	/// </summary>
	[Tooltip("The direction the object will appear from")]
	public FromDirection directionToAppear = FromDirection.Right;
	/// <summary>
	/// If we want the object to begin active, and start animating in
	/// </summary>
	[Tooltip("Should the object start active and animating in")]
	public bool startActive = true;
	/// <summary>
	/// If we want to remove the gameobject after hide animation has finished
	/// </summary>
	[Tooltip("Should the object be destroy after it anims out")]
	public bool destroyAfterHiding = true;

	[HeaderAttribute("Show and hide speeds")]
	/// <summary>
	/// Speed we want the element to show
	/// </summary>
	[Tooltip("The time it takes to show the object")]
	[Range(0.0f, 4.0f)]
	public float showSpeed = 0.25f;
	/// <summary>
	/// Speed we want the element to hide
	/// </summary>
	[Tooltip("The time it takes to hide the object")]
	[Range(0.0f, 4.0f)]
	public float hideSpeed = 0.1f;

	/// <summary>
	/// Audio we want to player while transitioning
	/// </summary>
	[HeaderAttribute("Audio")]
	[Tooltip("The clip that will be played when an object is being moved.")]
	public AudioClip movingClip;
	/// <summary>
	/// Whether the player pitches the clip based on the length and transition time 
	/// </summary>
	[Tooltip("Auto change the pitch based on clip lenth an transition time")]
	public bool autoPitch;
	/// <summary>
	/// Volume we want us to play the moveing clip at
	/// </summary>
	[Tooltip("The volume for the moving clip")]
	[Range(0.0f, 1.0f)]
	public float movingVolume = 0.2f; 
	/// <summary>
	/// Pitch we want the moving clip to use
	/// </summary>
	[Tooltip("The pitch for when the object is moving")]
	[Range(0.0f, 2.0f)]
	public float movingPitch = 0.2f;

	/// <summary>
	/// Audio clip we want to play when an object has moved in.
	/// </summary>
	[Tooltip("The audio that will be played when an object has moved in.")]
	public AudioClip shownClip;
	/// <summary>
	/// Audio clip we want to play when an object has hidden.
	/// </summary>
	[Tooltip("The audio that will be played when an object has hidden.")]
	public AudioClip hiddenClip;
	/// <summary>
	/// Volume we want us to play the shown clip at
	/// </summary>
	[Tooltip("The volume for the shown clip")]
	[Range(0.0f, 1.0f)]
	public float shownVolume = 0.2f;
	/// <summary>
	/// Pitch we want the shown clip to use
	/// </summary>
	[Tooltip("The pitch for the shown clip to allow some variance")]
	[Range(0.0f, 2.0f)]
	public float shownPitch = 1.0f;
	/// <summary>
	/// Volume we want us to play the hidden clip at
	/// </summary>
	[Tooltip("The volume for the shown clip")]
	[Range(0.0f, 1.0f)]
	public float hiddenVolume = 0.2f;
	/// <summary>
	/// Pitch we want the hidden clip to use
	/// </summary>
	[Tooltip("The pitch for the hidden clip to allow some variance")]
	[Range(0.0f, 2.0f)]
	public float hiddenPitch = 1.0f;
	
	private Vector3 transitionOnPosition;
	private Vector3 transitionOffPosition;
	private AudioSource m_MyAudioTransition;
	private AudioSource m_MyAudioArrived;
	private TweenPosition m_MyTweenPosition;
	public TransitionState m_TransitionState;
	
	void Awake()
	{
		// The place set in the editor is the shown place; the object is moved off screen at once.
		transitionOnPosition = this.gameObject.transform.localPosition;
		UpdateOffPosition();
		this.gameObject.transform.localPosition = transitionOffPosition;
	}
	
	void Start()
	{		
		m_MyTweenPosition = this.gameObject.AddComponent<TweenPosition>();
		// The same tween serves both ways: forward shows, reverse hides.
		m_MyTweenPosition.SetOnFinished(new EventDelegate.Callback(OnTweenFinished));
		m_MyTweenPosition.from = transitionOffPosition;
		m_MyTweenPosition.to = transitionOnPosition;
		m_MyTweenPosition.duration = showSpeed;	
		
		SetState(TransitionState.kPS_Hidden);
		
		if(movingClip != null && movingVolume > 0.0f)
		{
			m_MyAudioTransition = this.gameObject.AddComponent<AudioSource>();
			// With auto pitch the clip is not looped, since it is stretched to fit the move once.
			m_MyAudioTransition.loop = !autoPitch;
			m_MyAudioTransition.volume = movingVolume;
			m_MyAudioTransition.pitch = movingPitch;
			m_MyAudioTransition.clip = movingClip;
			m_MyAudioTransition.playOnAwake = false;			
		}				
		
		if((shownClip != null && shownVolume > 0.0f) || (hiddenClip != null && hiddenVolume > 0.0f))
		{
			m_MyAudioArrived = this.gameObject.AddComponent<AudioSource>();
			m_MyAudioArrived.loop = false;
			m_MyAudioArrived.volume = 1.0f;
			// Volume and pitch are set per clip when played.
			m_MyAudioArrived.pitch = shownPitch;
			m_MyAudioArrived.playOnAwake = false;			
		}
		
		if(startActive)
			Show();
	}
	
	void UpdateOffPosition()
	{
		// Get the UI ratio and calculate the off position.
		float PixelRatio = UIRoot.GetPixelSizeAdjustment(gameObject);
		transitionOffPosition = transitionOnPosition;
		
		// Calculate where the transition needs to start
		float newX = 0.0f;
		float newY = 0.0f;
		
		switch(directionToAppear)
		{
		case FromDirection.Left:
			// Screen size is in pixels, so it is scaled by the UI pixel ratio to local units.
			newX = 0 - Screen.width;
			break;
		case FromDirection.Right:
			newX = Screen.width;
			break;
		case FromDirection.Top:
			newY = Screen.height;
			break;
		case FromDirection.Bottom:
			newY = 0 - Screen.height;
			break;
		default:
			break;
		}
						
		// Example: a 1024 wide screen with ratio 0.5 puts a Right entry 512 units to the right.
		transitionOffPosition.x += (newX * PixelRatio);
		transitionOffPosition.y += (newY * PixelRatio);	
	}
	
	public void Show()
	{
		// Ignored unless fully hidden, so calls mid-transition do nothing.
		if(m_TransitionState == TransitionState.kPS_Hidden)
		{
			this.gameObject.SetActive(true);
			SetState(TransitionState.kPS_Showing);
			PlayTransitionAudio();
			if(m_MyTweenPosition != null)
			{
				// One frame of time is added, likely so the tween still lasts the full duration
				// after the first step.
				m_MyTweenPosition.duration = showSpeed + RealTime.deltaTime;
				m_MyTweenPosition.PlayForward();
			}
		}
	}
	
	public void Hide()
	{
		// Ignored unless fully shown, so a hide during the show animation is dropped.
		if(m_TransitionState == TransitionState.kPS_Shown)
		{
			SetState(TransitionState.kPS_Hidding);
			PlayTransitionAudio();
			if(m_MyTweenPosition != null)
			{
				m_MyTweenPosition.duration = hideSpeed + RealTime.deltaTime;
				m_MyTweenPosition.PlayReverse();
			}
		} 
	}
	
	public void OnTweenFinished()
	{	
		if(m_MyAudioTransition != null)
		{
			m_MyAudioTransition.Stop();
		}
		// Arrived actions
		PlayArrived();
		
		// Actions based on what state we should move to
		if(m_TransitionState == TransitionState.kPS_Showing)
		{
			SetState(TransitionState.kPS_Shown);
		}
		else if(m_TransitionState == TransitionState.kPS_Hidding)
		{
			if(destroyAfterHiding)
			{
				// After being destroyed the object cannot be shown again.
				GameObject.DestroyObject(this.gameObject);
			}
			else
			{
				SetState(TransitionState.kPS_Hidden);
				this.gameObject.SetActive(false);
			}
		}
	}
	
	void SetState(TransitionState newState)
	{		
		if(m_TransitionState != newState)
		{
			m_TransitionState = newState;
		}
	}
	
	void PlayArrived()
	{
		if(m_MyAudioArrived != null)
		{
			if(!m_MyAudioArrived.isPlaying)
			{
				// Play the correct arrived clip
				if(m_TransitionState == TransitionState.kPS_Showing || m_TransitionState == TransitionState.kPS_Shown)
				{
					// Shown
					if(shownClip != null && shownVolume > 0.0f)
					{
						m_MyAudioArrived.clip = shownClip;
						m_MyAudioArrived.volume = shownVolume;
						m_MyAudioArrived.pitch = shownPitch;
						m_MyAudioArrived.Play();
					}
				}
				else
				{
					// Hidden
					if(hiddenClip != null && hiddenVolume > 0.0f)
					{
						m_MyAudioArrived.clip = hiddenClip;
						m_MyAudioArrived.volume = hiddenVolume;
						m_MyAudioArrived.pitch = hiddenPitch;
						m_MyAudioArrived.Play();
					}
				}
			}
		}
	}
	
	void PlayTransitionAudio()
	{
		if(m_MyAudioTransition != null)
		{
			if(!m_MyAudioTransition.isPlaying)
			{
				// Modify the pitch if we need to
				if(autoPitch)
				{
					float newPitch = 1.0f;
					if(m_TransitionState == TransitionState.kPS_Showing || m_TransitionState == TransitionState.kPS_Shown)
					{
						// Shown
						if(showSpeed > 0.0f)
						{
							// Example: a 0.5 second clip over a 0.25 second show plays at pitch 2
							// so it ends with the move.
							newPitch = movingClip.length / showSpeed;
						}						
					}
					else
					{
						// Hidden
						if(hideSpeed > 0.0f)
						{
							newPitch = movingClip.length / hideSpeed;
						}
					}
					m_MyAudioTransition.pitch = newPitch;					
				}
				
				m_MyAudioTransition.Play();
			}
		}		
	}
}
