using UnityEngine;

[AddComponentMenu("Flockers/Frontend/Map/Award/Star")]
public class MapLevelStar : MapNodeAward
{
	[Header("Star Award")]
    [Tooltip("What star does this represent")]
	public PlayerProgressMan.LevelStarTypes m_TypeOfStar;
	[Tooltip("The Object to display if we hve the star")]
	public GameObject m_On = null;
	[Tooltip("The Object to display if we don't have the star")]
	public GameObject m_Off = null;

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		
		if(m_On == null || m_Off == null)
		{
			Log.ErrorOut("ERROR: You have not specified the on and off objects for level "+m_MyLevelNumber);
			Destroy(gameObject);
			return;
		}
		
		PlayerProgressMan.LevelData myLevelData = PlayerProgressMan.Instance.GetLevelData(m_MyLevelNumber);
		
		// Stars already earned on load count as unlocked and shown, so only stars earned later get
		// the show effects.
		m_AwardStatus.SetFlag((uint)AwardFlags.Awarded,myLevelData.HasAchievedStar(m_TypeOfStar));
		
		ShowStartingState();
	}

	//Check to see if we have extra bits to show. If so update accordingly.
	public override float ShowChanges()
	{
		//Check to see if we've been shown. 
		if(m_AwardStatus.IsFlagSet((uint)AwardFlags.Shown)) return 0;
		
		//Check to see if we are unlocked? 
		if(!m_AwardStatus.IsFlagSet((uint)AwardFlags.Awarded) )
		{
			//Check to see if it's just unlocked. 
			//If so shown an extra star. 
			PlayerProgressMan.LevelData myLevelData = PlayerProgressMan.Instance.GetLevelData(m_MyLevelNumber);
			if(myLevelData.HasAchievedStar(m_TypeOfStar))
			{
				m_AwardStatus.SetFlag((uint)AwardFlags.Awarded);
			}
			else
			{
				return 0;
			}
		}
		
		m_On.SetActive(true);
		m_Off.SetActive(false);
		
		PlayStandardShowEffects();
		
		// A non-zero value makes UpdateNodes wait this long before the next award; the next call
		// returns 0, as PlayStandardShowEffects has marked the star as shown.
		return m_TimeBetweenAwards;
	}
	
	public override void ShowStartingState()
	{
		if(m_AwardStatus.IsFlagSet((uint)AwardFlags.Awarded))
		{
			m_On.SetActive(true);
			m_Off.SetActive(false);
			
			m_AwardStatus.SetFlag((uint)AwardFlags.Shown);
		}
		else
		{
			m_On.SetActive(false);
			m_Off.SetActive(true);
		}
	}
	
	public override void ResetState()
	{
		// Clearing Shown here, then ShowStartingState, marks stars that are already
		// unlocked as shown again.
		m_AwardStatus.ResetFlags();		
		PlayerProgressMan.LevelData myLevelData = PlayerProgressMan.Instance.GetLevelData(m_MyLevelNumber);
		m_AwardStatus.SetFlag((uint)AwardFlags.Awarded,myLevelData.HasAchievedStar(m_TypeOfStar));
	}
}
