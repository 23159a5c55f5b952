using UnityEngine;

/// <summary>
/// Map sheep award.
/// </summary>
[AddComponentMenu("Flockers/Frontend/Map/Award/GoldenSheep")]
public class MapSheepAward : MapNodeAward {

	/// <summary>
	/// The object to display to show that a sheep was recovered
	/// </summary>
	[Tooltip("This is the game object we will display if the award has been given")]
    [Header("Golden Sheep Award")]
	public GameObject m_TheObjectToDisplay;
    public ParticleSystem m_ParticleEffect;

	// Use this for initialization
	public override void Awake () {
        base.Awake();
	}
	
    public override void Start()
    {
        base.Start();
        
        if(m_TheObjectToDisplay == null)
        {
            Log.ErrorOut("ERROR: Haven't been told what to display for the sheep award in level " + m_MyLevelNumber.ToString());
            Destroy(this.gameObject);
            return;
        }
        
        // Have a gander in the data manager
        PlayerProgressMan.LevelData theData = PlayerProgressMan.Instance.GetLevelData(m_MyLevelNumber);
        // A fleece collected before the screen opened counts as already Shown, so its effects do
        // not replay.
        m_AwardStatus.SetFlag((uint)AwardFlags.Awarded, theData.HasGoldenFleeceBeenCollected());
        m_AwardStatus.SetFlag((uint)AwardFlags.Shown, theData.HasGoldenFleeceBeenCollected());

        ShowStartingState();
    }

    /// <summary>
    /// Shows the Node status based on the state in the data manager.
    /// </summary>
    /// <returns>The length in seconds to wait before continuing to display the rest of the Map Nodes</returns>
    public override float ShowChanges()
    {
        if(m_AwardStatus.IsFlagSet((uint)AwardFlags.Shown))
        {
            // Nothing to shows
            return 0.0f;
        }

        // Checks progress again so a fleece collected since the screen opened gets revealed with
        // its effects.
        if(!m_AwardStatus.IsFlagSet((uint)AwardFlags.Awarded))
        {
            PlayerProgressMan.LevelData theData = PlayerProgressMan.Instance.GetLevelData(m_MyLevelNumber);
            if(theData.HasGoldenFleeceBeenCollected() == true)
            {
                m_AwardStatus.SetFlag((uint)AwardFlags.Awarded);
            }
            else
            {
                // No changes
                return 0.0f;
            }
        }
        
        // Huzzah!
        // Time to start displaying the sheep
        m_TheObjectToDisplay.SetActive(true);
        PlayStandardShowEffects();
        PlayStarParticle();
        
        return m_TimeBetweenAwards;
    }

    public override void ShowStartingState()
    {
        if(m_AwardStatus.IsFlagSet((uint)AwardFlags.Awarded))
        {
            m_TheObjectToDisplay.SetActive(true);
            m_AwardStatus.SetFlag((uint)AwardFlags.Shown);
        }
        else
        {
            m_TheObjectToDisplay.SetActive(false);
        }
    }

    public override void ResetState()
    {
        m_AwardStatus.ResetFlags();

        PlayerProgressMan.LevelData theData = PlayerProgressMan.Instance.GetLevelData(m_MyLevelNumber);
        m_AwardStatus.SetFlag((uint)AwardFlags.Awarded, theData.HasGoldenFleeceBeenCollected());
    }

    public void PlayStarParticle()
    {
        if(m_ParticleEffect != null)
        {
            m_ParticleEffect.Play();
        }
    }
}
