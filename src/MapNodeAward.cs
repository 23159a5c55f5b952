using UnityEngine;

/// <summary>
/// Base class for a map node award (i.e. medal or sheep)
/// </summary>
public abstract class MapNodeAward : MonoBehaviour {

    /// <summary>
    /// The order of display for the map node awards
    /// </summary>
    [Tooltip("This is the order in which the award will be displayed, lowest numbers get shown first")]
    public int m_AwardNumber;

    /// <summary>
    /// -1 means the level has not been set yet. Start destroys an award still in that state.
    /// </summary>
    protected int m_MyLevelNumber = -1;
    protected string m_MyKey = null;
    protected MapController m_MyMapController = null;
    
    /// <summary>
    /// The time to wait between starting to display the award
    /// </summary>
    [Tooltip("This is the time between awards being shown.")]
    public float m_TimeBetweenAwards = 0.5f;

    /// <summary>
    /// The audio clip that gets played when this sheep award is gained
    /// </summary>
    [Tooltip("The audio clip that gets played when this sheep award is gained")]
    public AudioClip m_ShowAwardedClip;
    /// <summary>
    /// The volume of the becoming active clip
    /// </summary>
    [Range(0, 1)]
    [Tooltip("The volume of the becoming active clip")]
    public float m_ShowAwardedVolume = 0.3f;
    /// <summary>
    /// The pitch of the becoming active clip
    /// </summary>
    [Tooltip("The pitch of the becoming active clip")]
    [Range(0, 2)]
    public float m_ShowAwardedPitch = 1.0f;

    /// <summary>
    /// Disabled in Awake so the tween plays only when PlayStandardShowEffects starts it.
    /// </summary>
    [Tooltip("This is the tween at will be activated when the sheep is awarded")]
    public TweenScale m_AwardTween;

    protected FlagsHelper m_AwardStatus = new FlagsHelper();
    
    /// <summary>
    /// Flags to describe the state of the sheep
    /// </summary>
    protected enum AwardFlags : uint
    {
        Shown       = 0x01,     // Have we been shown the sheep
        Awarded     = 0x02
    }

    /// <summary>
    /// Shows the Node status based on the state in the data manager.
    /// </summary>
    /// <returns>The length in seconds to wait before continuing to display the rest of the Map Nodes</returns>
    public abstract float ShowChanges();

    /// <summary>
    /// Show the starting state, should be called once
    /// </summary>
    public abstract void ShowStartingState();

    public abstract void ResetState();

    /// <summary>
    /// Sets the level number of this node
    /// </summary>
    /// <value>The level number.</value>
    public int LevelNumber
    {
        set
        {
            m_MyLevelNumber = value;
            // Key prefix built from the level number, in the form "Level" followed by the number.
            m_MyKey = "Level" + m_MyLevelNumber.ToString();
        }
    }

    public MapController TheMapController
    {
        set
        {
            m_MyMapController = value;
        }
    }

    /// <summary>
    /// Setup internals
    /// </summary>
    public virtual void Awake()
    {
        if (m_AwardTween != null)
        {
            m_AwardTween.enabled = false;
        }
    }

	public virtual void Start()
    {
        if(m_MyLevelNumber == -1)
        {
            Log.ErrorOut("ERROR: Haven't been told what level I am ");
            Destroy(this.gameObject);
        }
    }

    protected void PlayStandardShowEffects()
    {
        if(m_AwardTween != null)
        {
            m_AwardTween.PlayForward();
        }

        if(m_ShowAwardedClip != null)
        {
            NGUITools.PlaySound(m_ShowAwardedClip, m_ShowAwardedVolume, m_ShowAwardedPitch);
        }

        // Marking the award Shown here keeps ShowChanges from playing it twice.
        m_AwardStatus.SetFlag((uint)AwardFlags.Shown);
    }
}
