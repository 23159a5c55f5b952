using UnityEngine;
using System; 
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

#pragma warning disable 0414

public class MapController : MonoBehaviour
{
	//The map controller. 
	//Controls the level map during the game front end. 
	//Passes the responsibility for level nodes to their respective button classes. 
	
	//The current flags of the controller. 
	enum MapControllerFlags : uint
	{
		/// <summary>
		/// Bit values so several states can share one FlagsHelper; the map logic normally keeps
		/// just one of them set.
		/// </summary>
		FreeScrolling = 1,
		FreeScrollingFading = 2,
		FreeScrollingFinished = 4,
		TrackingToTarget = 8,
		AllUpdated = 16,
	};
	
	/// <summary>
	/// Size of the ring buffer of swipe speeds; the release speed is averaged over at most this
	/// many frames.
	/// </summary>
	static int kNUMBER_OF_TOUCH_SAMPLES = 10; 
	/// <summary>
	/// Fewer frames of drag than this count as a tap, so the map gets no momentum.
	/// </summary>
	static int kMINIMUM_TOUCH_SAMPLES = 3; 
	/// <summary>
	/// Static, so it outlives menu reloads: only the first ResetMap of the session jumps to the
	/// highest available level.
	/// </summary>
	static bool m_bFirstTime = true;
	static int m_iLastShownLevel = 0;

	private int m_CurrentLevel = 0;
	public int currentLevel
	{
		get { return m_CurrentLevel; }
	}
	private int m_CurrentSubNode = 0;
	public int currentSubNode
	{
		get { return m_CurrentSubNode; }
	}
	public bool firstTime
	{
		get{return m_bFirstTime;}
	}
	
	[Tooltip("The background controller is used to make sure the background is coloured and placed correctly")]
	public MapBackgroundController m_BackgroundController = null;
	[Tooltip("This the the gameObject that has all the nodes as it's children")]
	public GameObject m_MapHolder = null;
	[Tooltip("The audio that is played while you are moving the map")]
	public AudioClip m_SwipingClip = null;
	public AudioClip m_BounceClip = null; 
	
	[Tooltip("Time to transition from one node to another")]
	public float m_TransitionTime = 0.5f;
	[Tooltip("Speed that the map will move towards it's destination")]
	public float m_MapMovingSpeed = 1000.0f;
	[Tooltip("The rate at which it slows down after being swiped")]
	public float m_Decay = 0.9f;
	
	private List<MapNode> m_MyMapNodes = new List<MapNode>();
	private int m_CurrentIndex = -1;

	[Range(0.0f, 1.0f)]
	[Tooltip("The maximum volume for the dragging noise")]
	public float m_SwipingMaxVolume = 0.3f;
	[Tooltip("This is maximum pitch value")]
	[Range(0.0f, 5.0f)]
	public float m_SwipingPitchMaximum = 3.0f;
	[Range(0.0f, 5.0f)]
	[Tooltip("This is minimum pitch value")]
	public float m_SwipingPitchMinimum = 0.75f;
	[Tooltip("This is minimum speed you need to be swiping before you start hearing the swipe")]
	public float m_MinimumSpeed = 600.0f;
	[Tooltip("This is speed at which the swipe gets no louder")]
	public float m_MaximumSpeed = 3000.0f;
	
	AudioSource m_SwipingSound = null;
	AudioSource m_BounceSound = null; 
	
	[Range(0.0f, 1.0f)]
	[Tooltip("The maximum volume for the dragging noise")]
	public float m_BounceMaxVolume = 0.3f;
	
	// These are called to see if there are tutorial hints for the specified level. Add more by adding them to this dictionary.
	public static Dictionary<int, string> m_TutorialHintPrefabs = new Dictionary<int, string>()
	{
	    {2, "Tutorials/Hints/PostlevelCurrencyHint"},
	};
    GameObject m_TutorialHint;

	private float[] m_DistanceSwiped = new float[kNUMBER_OF_TOUCH_SAMPLES]; 
	private int m_StartingIndex = -1;
	private float m_LastFingerPositionX = 0;
	private int m_DistanceSwipedIndex = 0;
	
 	/// <summary>
 	/// Starts in TrackingToTarget so the first LookAtNode moves the map before any touch.
 	/// </summary>
 	FlagsHelper m_mapControllerStatus = new FlagsHelper((uint)MapControllerFlags.TrackingToTarget);

	bool m_bUpdateNodes = false;
	float m_TimeTillNextUpdate = 0;
	int m_LastNodeUpdated = 0;

	int m_HighestAvailableLevel = 0;
	
	float m_TargetMapXPosition = 0;
	float m_CurrentMapXPosition = 0;
	/// <summary>
	/// These hold node x positions first and are negated at the end of ResetMap, so after that
	/// "left" holds the lower map offset and "right" the higher one.
	/// </summary>
	float m_LeftMostLevelNode = 0;
	float m_RightMostLevelNode = 0;
	
	int m_LastFrameTouchCount = -1;
	float m_Force = 0;

	public void ResetMap()
	{
		//Set the map to the correct position.
		m_iLastShownLevel = SaveData.GetInt("CurrentLevel",0);
		
		if(PlayerProgressMan.Instance != null)
		{
			m_HighestAvailableLevel = PlayerProgressMan.Instance.GetHighestLevelAvailable();
		}

		// First visit shows the furthest unlocked level and stores it; later visits go back to the
		// saved level.
		if(m_bFirstTime)
		{
			m_CurrentLevel = m_HighestAvailableLevel;
			SaveData.SetInt("CurrentLevel",m_CurrentLevel, false);
			m_bFirstTime = false;
		}
		else
		{
			m_CurrentLevel = m_iLastShownLevel; 
		}

        // Check for tutorial hint
        string hintPath = string.Empty;
        if(m_TutorialHintPrefabs.TryGetValue(m_CurrentLevel, out hintPath))
        {
            PlayerProgressMan.LevelData levelData = PlayerProgressMan.Instance.GetLevelData(m_CurrentLevel);
            // The hint shows only after the level has at least one star and only if its shown flag
            // is not yet 1.
            if(levelData.GetNumberOfStarsAchieved() > 0 && SaveData.GetInt("PostlevelTutorialHint_" + m_CurrentLevel.ToString() + "_Shown", 0) != 1)
            {
                GameObject hint = Resources.Load(hintPath, typeof(GameObject)) as GameObject;
                if (hint != null)
                {
                    GameObject tutorialHintPrefab = NGUITools.AddChild(gameObject, hint);
                    if (tutorialHintPrefab != null)
                    {
                        // don't show this hint again.
                        SaveData.SetInt("PostlevelTutorialHint_" + m_CurrentLevel.ToString() + "_Shown", 1, true);
                        // KeepHigh merging means once any device stores 1 the hint stays marked as
                        // shown.
                        ServerMan.instance.SaveValue("PostlevelTutorialHint_" + m_CurrentLevel.ToString() + "_Shown", 1, OnlineDefs.ValueMergeBehaviour.KeepHigh, false, null);

                        // remember the prefab so we can delete when the menu closes.
                        m_TutorialHint = tutorialHintPrefab;
    				}
    				else
    				{
    					Log.ErrorOut("LevelInfoPopup::Start - Unable to create prefab " + hintPath);
    				}
                }
                else
                {
                    Log.ErrorOut("LevelInfoPopup::Start - Unable to load prefab " + hintPath);
                }
            }
	    }

		//check to see if the current level is found in the map
		m_CurrentIndex = -1;
		
		float NodePosition = 0;
		for(int i = 0; i < m_MyMapNodes.Count; i++)
		{
			// Only the main node (sub node 0) of the current level counts; the first match wins.
			if(m_CurrentIndex == -1 && m_MyMapNodes[i].m_LevelNumber == m_CurrentLevel && m_MyMapNodes[i].m_SubNode == 0)
				m_CurrentIndex = i;

			//find the nodes to the right and left
			//don't include subnodes or hidden levels
			if(m_MyMapNodes[i].m_SubNode == 0 && !LevelMan.IsHiddenLevel(m_MyMapNodes[i].m_LevelNumber) )
			{
				NodePosition = m_MyMapNodes[i].transform.localPosition.x;
			
				// These comparisons only widen from the values already held, which start at 0 on
				// the first call, so 0 always stays inside the range.
				if(NodePosition < m_RightMostLevelNode)	
					m_RightMostLevelNode = NodePosition;
						
				if(NodePosition > m_LeftMostLevelNode)	
					m_LeftMostLevelNode = NodePosition;
			}
		}
		
		//the nodes won't always start at 0, so find how much to move the
		//map to compensate
		m_RightMostLevelNode *= -1;
		// Negated because the holder moves opposite to the nodes: showing a node at x means
		// placing the holder at -x.
		m_LeftMostLevelNode *= -1;
		
		// m_StartingIndex is used in the HasLevelChanged() 
		m_StartingIndex = m_CurrentIndex;
		
		if(m_CurrentLevel != -1)
			LookAtNode(m_StartingIndex,true);
		
		StartUpdatingNodes();
	}
	
	// when the game quits, remove the tutorial hint
	public void DeleteTutorialPrefabs()
	{
	    if(m_TutorialHint != null)
	    {
	        Destroy(m_TutorialHint);
	    }
	}

	void Awake()
	{
		MapNode[] NodesInMenu = GetComponentsInChildren<MapNode>();
		for(int i = 0; i<NodesInMenu.Length; i++)
		{
			m_MyMapNodes.Add(NodesInMenu[i]);
		}
		
		// Orders by level, then puts sub nodes before the main node of the same level in rising
		// sub node order; GetNodeIndex relies on the level order to stop early.
		m_MyMapNodes.Sort(delegate(MapNode x, MapNode y)
		{ 
			if (x.m_LevelNumber < y.m_LevelNumber) return -1; 
			if (x.m_LevelNumber > y.m_LevelNumber) return 1;
			
			// If both are main nodes of the same level this returns 1 either way, so their order
			// is not defined.
			if(x.m_SubNode == 0) return 1; 
			if (y.m_SubNode == 0) return -1;
			return x.m_SubNode - y.m_SubNode; 
		});
		
		// Removed again in OnDestroy so the static event keeps no reference to a destroyed
		// controller.
		EventMan.m_SaveDataUpdatedEvent += OnSaveDataUpdated;
	}
	
	void OnDestroy()
	{
		EventMan.m_SaveDataUpdatedEvent -= OnSaveDataUpdated;
	}
	
	void Start()
	{
		if(m_MapHolder == null)
		{
			Log.ErrorOut("ERROR:MapController needs a link to the map holder");
		}
		
		if(m_BackgroundController == null)
		{
			Log.ErrorOut("ERROR:MapController needs a like to the background controller");
		}
		
		if(m_SwipingClip != null && m_SwipingMaxVolume > 0)
		{
			m_SwipingSound = gameObject.AddComponent<AudioSource>();
			m_SwipingSound.loop = true;
			m_SwipingSound.volume = 0;
			m_SwipingSound.pitch = 1;
			m_SwipingSound.clip = m_SwipingClip;
		}
		
		if(m_BounceClip != null && m_BounceMaxVolume > 0)
		{
			m_BounceSound = gameObject.AddComponent<AudioSource>();
			m_BounceSound.loop = false;
			m_BounceSound.volume = 0;
			m_BounceSound.pitch = 1;
			m_BounceSound.clip = m_BounceClip;
		}
	}
	
	void Update()
	{
		// While a popup is open or one has just been created, node updates pause, so star effects
		// don't play under a popup.
		if( !CreateRequestedPopup())
		{
			if(m_bUpdateNodes) UpdateNodes();
		}
	
		if(m_SwipingSound != null)
		{
			float force = Mathf.Abs(m_Force);
			
			bool bUpdateVolume = false; 
			
			// Either I'm already playing, so will need to update volume,
			// Or I should be playing and need to update volume
			if(m_SwipingSound.isPlaying)
			{
				// I'm playing but my force has changed to 0
				// So rather then calcualte my volume off the back of this I'll just turn off
				if(force == 0)
				{
					m_SwipingSound.Stop();
				}
				//Force didn't stop, so will need to update volume
				else
				{
					bUpdateVolume = true;
				}
			}
			else if(force != 0)
			{
				bUpdateVolume = true; 
				
				m_SwipingSound.Play();
			}
			

			if(bUpdateVolume)
			{
				// Map force into volume
				float volume = ForceIntoVolume(force, m_SwipingMaxVolume);
				
				// Map force into pitch.
				float pitch = ForceIntoPitch(force, m_SwipingPitchMinimum, m_SwipingPitchMaximum);
				
				m_SwipingSound.volume = volume;
				m_SwipingSound.pitch = pitch;
			}
		}
	}
	
	void LateUpdate()
	{
		if( !MenuScene.IsAPopupActive())
			UpdateMapPosition();
	}
	
	void UpdateMapPosition()
	{
		if(m_MapHolder == null) return;
		
		bool bMouseDown = Input.GetMouseButton(0);
		if(MenuScene.IsAPopupActive())
		{
			bMouseDown = false;
			// Clearing every flag except FreeScrollingFinished and then setting it leaves
			// FreeScrollingFinished as the only set flag.
			m_mapControllerStatus.ClearFlag(0xFFFFFFFF - (uint)MapControllerFlags.FreeScrollingFinished);
			m_mapControllerStatus.SetFlag((uint)MapControllerFlags.FreeScrollingFinished);
		}

		//We just started dragging, so clear that we've ished free scrolling. 
		if( bMouseDown && !m_mapControllerStatus.IsFlagSet((uint)MapControllerFlags.FreeScrolling) )
		{
			m_LastFingerPositionX = Input.mousePosition.x;
			// Starting a drag drops TrackingToTarget and any fade so the finger takes over at
			// once.
			m_mapControllerStatus.ClearFlag(0xFFFFFFFF - (uint)MapControllerFlags.FreeScrolling);
			m_mapControllerStatus.SetFlag((uint)MapControllerFlags.FreeScrolling);
			m_DistanceSwipedIndex = 0;
			
			
		}
		
		// A change in finger count resets the samples so a second finger or a lift gives no false
		// jump.
		if(Input.touchCount != m_LastFrameTouchCount)
		{
			m_LastFrameTouchCount = Input.touchCount;
			m_LastFingerPositionX = Input.mousePosition.x;
			for(int i = 0; i<m_DistanceSwiped.Length;i++)
			{
				m_DistanceSwiped[i] = 0;
			}
			m_DistanceSwipedIndex = 0;
		}

		if(m_mapControllerStatus.IsFlagSet((uint)MapControllerFlags.TrackingToTarget))
		{
			if(m_CurrentMapXPosition != m_TargetMapXPosition)
			{
				float currentXPosition = Mathf.MoveTowards(m_CurrentMapXPosition, m_TargetMapXPosition, RealTime.deltaTime*m_MapMovingSpeed);
				SetMapPosition(currentXPosition);
			}
		}
		else if(m_mapControllerStatus.IsFlagSet((uint)MapControllerFlags.FreeScrolling))
		{
			//Set the position.
			float currentXPosition = m_MapHolder.transform.localPosition.x;
			
			if(!bMouseDown)
			{
				float distance = GetSwipeDistance(); 
				// A zero average (too few samples or a still finger) ends the scroll without
				// momentum.
				if(distance == 0)
				{
					m_mapControllerStatus.ClearFlag((uint)MapControllerFlags.FreeScrolling);
					m_mapControllerStatus.SetFlag((uint)MapControllerFlags.FreeScrollingFinished);
				}
				else
				{
					m_Force = distance;
					m_mapControllerStatus.ClearFlag((uint)MapControllerFlags.FreeScrolling);
					m_mapControllerStatus.SetFlag((uint)MapControllerFlags.FreeScrollingFading);
					currentXPosition+= (m_Force)*RealTime.deltaTime;
					if(IsOutOfBounds(currentXPosition))
					{
						// Reflects and halves the momentum at an edge; SetMapPosition then clamps
						// the position.
						m_Force*=-0.5f;
						PlayBounce();
					}
				}
			}
			else
			{
				float distance = Input.mousePosition.x - m_LastFingerPositionX;
				m_LastFingerPositionX = Input.mousePosition.x;
				
				// Samples hold speed in screen pixels per second; the position uses pixels scaled
				// to UI units on the next line.
				m_DistanceSwiped[m_DistanceSwipedIndex%kNUMBER_OF_TOUCH_SAMPLES] = (distance/RealTime.deltaTime);
				
				distance*=UIRoot.GetPixelSizeAdjustment(gameObject);
				currentXPosition += distance;
			
				if(IsOutOfBounds(currentXPosition))
				{
					// A sample that would push past an edge is zeroed so releasing there builds no
					// momentum outward.
					m_DistanceSwiped[m_DistanceSwipedIndex%kNUMBER_OF_TOUCH_SAMPLES] = 0;
				}
			
				m_DistanceSwipedIndex++;
			
				m_Force = GetSwipeDistance(); 
			}

			SetMapPosition(currentXPosition);
		}
		else if(m_mapControllerStatus.IsFlagSet((uint)MapControllerFlags.FreeScrollingFading))
		{
			bool bFinished = false;
			// Frame-rate based decay: with m_Decay 0.9 at 60 fps each frame keeps 98.5% of the
			// force.
			m_Force -= m_Force*m_Decay*RealTime.deltaTime;
			if(Mathf.Abs(m_Force) < 1)
			{
				bFinished = true;
			}
			if(bFinished)
			{
				m_Force = 0;
				
				m_mapControllerStatus.ClearFlag((uint)MapControllerFlags.FreeScrollingFading);
				m_mapControllerStatus.SetFlag((uint)MapControllerFlags.FreeScrollingFinished);
			}
			else
			{
				//Set the position.
				float currentXPosition = m_MapHolder.transform.localPosition.x;
				currentXPosition += (m_Force) * RealTime.deltaTime;
				
				if(IsOutOfBounds(currentXPosition))
				{
					m_Force*=-0.5f;
					PlayBounce();
				}

				SetMapPosition(currentXPosition);
			}
		}
		else if(m_mapControllerStatus.IsFlagSet((uint)MapControllerFlags.FreeScrollingFinished))
		{
			//We are doing nothing, just waiting for the next action. 
		}
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		m_Force = 0;
		m_mapControllerStatus.ClearFlag(0xFFFFFFFF - (uint)MapControllerFlags.FreeScrollingFinished);
		m_mapControllerStatus.SetFlag((uint)MapControllerFlags.FreeScrollingFinished);		
	}
	
	public bool HasLevelChanged()
	{
		//We only want to check this once, so use the value the user started with. 
		//This is the place that makes sure that our saving and loading works 
		//across every single level, after we change the level we start a menu reload.
		
		if(m_StartingIndex != m_CurrentIndex)
			return true; 
		
		return false; 
	}
	
	int GetNodeIndex(int iLevel, int iSubNode)
	{
		//Find the index of the passed in level.
		int index = -1;
		for(int i = 0; i < m_MyMapNodes.Count; i++)
		{
			// Depends on the level order set in Awake; returns -1 when nothing matches.
			if(m_MyMapNodes[i].m_LevelNumber > iLevel)
				break;
			
			if(m_MyMapNodes[i].m_LevelNumber == iLevel && m_MyMapNodes[i].m_SubNode == iSubNode)
			{
				index = i;
				break; 
			}
		}
		
		if(index == -1)
		{
			Log.ErrorOut("ERROR:GetNodeIndex("+iLevel+","+iSubNode+") could not find index");
		}
		
		return index; 
	}
	
	void LookAtNode(int iIndex, bool bNow)
	{
		//Move to position this node. 
		//Just in case we fail, play nice. 
		if(iIndex < 0 || iIndex >= m_MyMapNodes.Count)
			return;
		
		m_TargetMapXPosition = -m_MyMapNodes[iIndex].transform.localPosition.x;
		
		// Only an idle map is moved to tracking; a drag or fade in progress keeps control.
		if(m_mapControllerStatus.IsFlagSet((uint)MapControllerFlags.FreeScrollingFinished))
		{
			m_mapControllerStatus.ClearFlag((uint)MapControllerFlags.FreeScrollingFinished);
			m_mapControllerStatus.SetFlag((uint)MapControllerFlags.TrackingToTarget);
		}
		
		if(bNow)
			SetMapPosition(m_TargetMapXPosition);
	}
	
	bool IsOutOfBounds(float fXPos)
	{
		if(fXPos < m_LeftMostLevelNode)	
		{
			return true;
		}
		
		if(fXPos > m_RightMostLevelNode)
		{
			return true;
		}
		return false;
	}
	
	float GetSafePosition(float fXPos)
	{
		if(fXPos < m_LeftMostLevelNode)	
		{
			return m_LeftMostLevelNode;
		}
		
		if(fXPos > m_RightMostLevelNode)
		{
			return m_RightMostLevelNode;
		}
		return fXPos;
	}
	
	void SetMapPosition(float fXPos)
	{
		// Clamping here keeps the holder and the background inside the level range however far the
		// input moved.
		m_CurrentMapXPosition = GetSafePosition(fXPos);
		
		if(m_MapHolder != null)
		{
			m_MapHolder.transform.localPosition = new Vector3(m_CurrentMapXPosition,0,0);
		}
		
		if(m_BackgroundController != null)
		{
			// Negated back into node space, since the background colour stops are node positions.
			m_BackgroundController.SetMapPosition(-m_CurrentMapXPosition);
		}
	}
	
	float GetSwipeDistance()
	{
		// Until the buffer wraps, only the filled slots are averaged; after that all of them.
		int numberOfSamples = m_DistanceSwipedIndex;
		
		if(numberOfSamples < kMINIMUM_TOUCH_SAMPLES)
			return 0;
			
		if(numberOfSamples > kNUMBER_OF_TOUCH_SAMPLES)
			numberOfSamples = kNUMBER_OF_TOUCH_SAMPLES;
		
		float distance = 0; 
		for(int i = 0; i<numberOfSamples; i++)
		{
			distance += m_DistanceSwiped[i];
		}
			
		return (distance/numberOfSamples);
	}
	
	float ForceIntoVolume(float fForce, float fVolume)
	{
		fForce = Mathf.Abs(fForce);
		
		if(fForce < m_MinimumSpeed || fVolume==0)
		{
			return 0;
		}
		
		fForce -= m_MinimumSpeed;

		if (fForce > m_MaximumSpeed)
		{
			fForce = m_MaximumSpeed;
		}
		
		// Example: minimum 600, maximum 3000, force 2100 gives (2100-600)/3000 = 0.5 of the
		// volume. Because the excess is capped at m_MaximumSpeed, full volume needs a force of
		// minimum plus maximum.
		float ratio = fVolume * (fForce/m_MaximumSpeed);
		
		return ratio;
	}
	
	float ForceIntoPitch(float fForce, float fMinPitch, float fMaxPitch)
	{
		fForce = Mathf.Abs(fForce);
		
		if(fForce < m_MinimumSpeed)
		{
			// A zero pitch is returned, but the volume is zero for the same force, so nothing is
			// heard.
			return 0;
		}
		
		if (fMinPitch == fMaxPitch) return fMaxPitch;
		
		fForce -= m_MinimumSpeed;
		
		if (fForce > m_MaximumSpeed)
		{
			fForce = m_MaximumSpeed;
		}
		
		float ratio = fMinPitch + (fMaxPitch-fMinPitch) * (fForce/m_MaximumSpeed);
		
		return ratio;
	}
	
	void PlayBounce()
	{
		if (m_BounceSound != null && m_Force != 0)
		{
			// Twice the force, capped at 2000, so a bounce at force 1000 or more plays at full
			// bounce volume.
			float tempForce = Mathf.Abs(m_Force*2);
			
			if (tempForce > 2000) tempForce = 2000;
			
			// Ratio between 0 and 1 
			float ratio = tempForce / 2000;
			
			float volume = ratio * m_BounceMaxVolume;
			
			// No volume so don't play
			if (volume == 0) return;
			
			// Set volume
			m_BounceSound.volume = volume;
			
			m_BounceSound.Play();
		}
	}
	
	public void StartUpdatingNodes()
	{
		for(int i = 0; i < m_MyMapNodes.Count; i++)
		{
			m_MyMapNodes[i].SetPulse(false);
		}

		m_bUpdateNodes = true; 
	}
	
	void UpdateNodes()
	{
		//Keep going while we are set to continue. If the delay is 0 then the node didn't need 
		//to change, so move to the next one. 
		m_TimeTillNextUpdate-=RealTime.deltaTime;
		// A node that returns a delay keeps its index, so on the next pass it gets ShowChanges
		// again and should then return 0; nodes are shown one after another.
		while(m_TimeTillNextUpdate <= 0 && m_LastNodeUpdated < m_MyMapNodes.Count)
		{
			m_TimeTillNextUpdate = m_MyMapNodes[m_LastNodeUpdated].ShowChanges();
			if( m_TimeTillNextUpdate == 0)
				m_LastNodeUpdated++;
		}
		
		//Check to see if we went through all the nodes. If so we need to reset the values.
		if(m_TimeTillNextUpdate == 0 )
		{
			//Reset and finish updating. 
			m_TimeTillNextUpdate = 1;
			m_LastNodeUpdated = 0;
			OnFinishedUpdatingNodes();
		}
	}
	
	private void OnFinishedUpdatingNodes()
	{
		m_bUpdateNodes = false;
		m_HighestAvailableLevel = PlayerProgressMan.Instance.GetHighestLevelAvailable();
		// Expects the highest level to have a main node; an index of -1 here would throw.
		m_MyMapNodes[GetNodeIndex(m_HighestAvailableLevel,0)].SetPulse(true);
	}
	
	public void OnSaveDataUpdated()
	{
		ResetNodes();
	}
	
	public void ResetNodes()
	{

		for(int i = 0; i < m_MyMapNodes.Count; i++)
		{
			m_MyMapNodes[i].ResetState();
			m_MyMapNodes[i].ShowStartingState();
		}
	}
	
	private struct PopUpRequired
	{
    	public int levelNumber;
    	public string popupName;
	};
	private List<PopUpRequired> m_PopupsRequired = new List<PopUpRequired>();
	
	public void PopupRequiredForLevel(int levelNumber, string popupName)
	{
		if(!LevelMan.IsLevelNumberOK(levelNumber))
		{
			Log.ErrorOut("PopupRequiredForLevel - Invalid level number("+levelNumber+")");
			return;
		}
			
		if (popupName == null || popupName.Length == 0)
		{
			Log.ErrorOut("PopupRequiredForLevel - Invalid popupName");
			return;
		}
		
		PopUpRequired newPopup = new PopUpRequired();
		newPopup.levelNumber = levelNumber;
		newPopup.popupName = popupName;
		
		for(int index = 0; index < m_PopupsRequired.Count; ++index)
		{
			// The same popup for the same level is queued once; different popups for one level are
			// all kept.
			if (m_PopupsRequired[index].levelNumber == levelNumber)
			{
				if (m_PopupsRequired[index].popupName == popupName)
					return; // The requested popup is already queued
			}
		}
		
		m_PopupsRequired.Add(newPopup);
	}
	
	bool CreateRequestedPopup()
	{
		if (MenuScene.IsAPopupActive())
			return true;
			
		if (m_PopupsRequired.Count > 0)
		{
			// Static hand-off read by the popup when it opens; it must be set before CreatePopup.
			SecretLevelUnlockedPopUp.levelToDisplay = m_PopupsRequired[0].levelNumber;
			MenuScene.Instance.CreatePopup(m_PopupsRequired[0].popupName, false);
			// Only one popup is shown per frame, in the order requested; the next waits until no
			// popup is active.
			m_PopupsRequired.RemoveAt(0);
			return true;
		}
		
		return false;
	}

	//Mainly for development purposes. So we are able to update all the nodes without going 
	//through and selecting each one by hand. The idea is that you can tweak the prefabs 
	//without having to go in and work things out manually. 
	[ContextMenu("Update nodes prefabs")]
	public void UpdateMapNodesPrefabs()
	{
		MapNode[] NodesInMenu = GetComponentsInChildren<MapNode>();
		for(int i = 0; i< NodesInMenu.Length; i++)
		{
			NodesInMenu[i].UpdatePrefab(true,true);
		}
	}
}
