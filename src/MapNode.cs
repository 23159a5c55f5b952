#define ENABLE_LOGGING
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Map node.
/// </summary>
/// <description>
/// A singular node on the frontend map.
///
/// This node will likely parent elements which provide far greater flexibility for what is displayed at the node
/// </description>
[AddComponentMenu("Flockers/Frontend/Map/Node")]
public class MapNode : MonoBehaviour {

    /// <summary>
    /// The level number to which this map node equates
    /// </summary>
    public int m_LevelNumber;
    /// <summary>
    /// The sub node of level this represents, basically if multiple nodes exist for a single level then unique ids are required for them all, zero is for the level
    /// </summary>
    public int m_SubNode;
    /// <summary>
    /// The game object to display when the level has been activated
    /// </summary>
    public GameObject m_ActiveElement;
    /// <summary>
    /// The game object to display when the level has not yet been activated
    /// </summary>
    public GameObject m_InactiveElement;
    /// <summary>
    /// The level name label
    /// </summary>
    public UILabel m_LevelName;
    /// <summary>
    /// The time to wait between starting to display the next map node element
    /// </summary>
    public float m_TimeBetweenNodes = 0.5f;
    /// <summary>
    /// The audio clip to play when this node is to be displayed for the first time
    /// </summary>
    public AudioClip m_BecomingActiveClip;
    /// <summary>
    /// The volume of the becoming active clip
    /// </summary>
    [Range(0, 1)]
    public float m_ActiveVolume = 0.4f;
    /// <summary>
    /// The pitch of the becoming active clip
    /// </summary>
    [Range(0, 2)]
    public float m_ActivePitch = 1.0f;

    /// <summary>
    /// Looping clip faded in and out by Update according to how far the node sits from the screen
    /// centre.
    /// </summary>
    public AudioClip m_BackgroundClip;
    [Range(0, 1)]
    public float m_BackgroundVolume = 0.1f;
    [Range(0, 2)]
    public float m_BackgroundPitch = 1.0f;
    AudioSource m_BackgroundAudioSource;

    /// <summary>
    /// Starts false, so sounds play only after ImmediateUpdate has run once. ImmediateUpdate leaves
    /// it true and keeps its own ShowChanges call silent.
    /// </summary>
    bool m_bPlayUnlockedSound = false;

    public GameObject m_UserView;
    MapScreenFreindController m_UserViewScript;

    /// <summary>
    /// A bunch of flags indicating various bits of info about this node
    /// </summary>
    FlagsHelper m_mapNodeStatus = new FlagsHelper();

    // Private payload data
    MapController m_MyMapController = null;
    /// <summary>
    /// Filled in Awake and sorted by m_AwardNumber, so ShowChanges reveals awards lowest number
    /// first.
    /// </summary>
    List<MapNodeAward> m_MyAwards = new List<MapNodeAward>();
    MapScreenFreindController m_FriendController;
    string m_LevelToLoadName = string.Empty;

    /// <summary>
    /// Flags to describe the node state
    /// </summary>
    enum MapNodeFlags : uint
    {
        /// <summary>
        /// Nothing in this class clears Active except ResetState, which at once sets it again from
        /// the saved progress.
        /// </summary>
        Active      = 0x01,     // Cannot be turned back off, once set the level has been shown and cannot be unseen, someone should not be able to edit a save to uncompleted a level
        BossLevel   = 0x02,     // Is this a boss level?
        SubNode     = 0x04,     // Is this a sub node
        Shown       = 0x08,     // Have we been shown the level?
        PopupShown  = 0x10      // Has the level popup been shown?
    }

    enum MapNodeVisibilityStatus
    {
        Visible,
        Hidden,
        WasHiddenNowVisible
    }

    /// <summary>
    /// Setup the references, the awards and the initial node state
    /// </summary>
    void Awake()
    {
        m_MyMapController = gameObject.GetComponentInParent<MapController>();
        if (m_MyMapController == null)
        {
            Log.ErrorOut("Could not find map controller");
            Destroy(gameObject);
            return;
        }

        if(PlayerProgressMan.Instance == null)
        {
            // PlayerProgressMan can be null on occassions, for example if the game hasn't been launched from Flock
            // No reason to waste compute time updating the state of the map if we can't provide the correct information
            return;
        }

        // Update the state flags
        PlayerProgressMan.LevelData theData = PlayerProgressMan.Instance.GetLevelData(m_LevelNumber);

        // Set from saved progress, so a node that was already unlocked starts active without
        // replaying its unlock effects.
        m_mapNodeStatus.SetFlag((uint)MapNodeFlags.Active, theData.IsLevelSelectable());
        // Only the main node (sub node zero) takes the boss flag and the scene name; sub nodes
        // keep an empty scene name.
        if(m_SubNode == 0)
        {
            // The boss level is still split in half for some reason
            if(theData.IsBossLevel())
            {
                m_mapNodeStatus.SetFlag((uint)MapNodeFlags.BossLevel);
            }
            m_LevelToLoadName = theData.GetLevelScene();
        }

        // Uses the child that is already there rather than loading a new one, so the Active,
        // Inactive and UserView references match the scene instance.
        UpdatePrefab(false, false);     // Need to ensure the active elements are updated

        if(m_LevelName != null)
        {
            m_LevelName.text = theData.GetLevelName();
        }

        // Get the sheep awards, populate awards
        MapNodeAward[] awards = GetComponentsInChildren<MapNodeAward>();
        // GetComponentsInChildren also returns awards on inactive children only when asked to, so
        // awards under disabled objects are not included here.
        for(int i = 0; i < awards.Length; i++)
        {
            m_MyAwards.Add(awards[i]);
        }

        // Sort the awards, the list should not be super long
        m_MyAwards.Sort(delegate(MapNodeAward a, MapNodeAward b)
        {
            // A duplicate m_AwardNumber is ordered by local x and then by local y, so the display
            // order stays stable. Two awards at the same spot compare as equal.
            if (a == b)
            {
                return 0;
            }

            if (a.m_AwardNumber < b.m_AwardNumber)
            {
                return -1;
            }
            
            if (a.m_AwardNumber > b.m_AwardNumber)
            {
                return 1;
            }

            Log.WarningOut("WARNING: Duplicate award numbers on level " + m_LevelNumber.ToString() + "a(" + a.gameObject.name + ") b(" + b.gameObject.name + ")");

            if( a.transform.localPosition.x < b.transform.localPosition.x )
            {
                return -1;
            }
            
            if( a.transform.localPosition.x > b.transform.localPosition.x )
            {
                return 1;
            }
            
            if( a.transform.localPosition.y < b.transform.localPosition.y )
            {
                return -1;
            }
            
            if( a.transform.localPosition.y > b.transform.localPosition.y )
            {
                return 1;
            }

            return 0;
        });

        // Awards read their level number in Start, so it must be set here in Awake. An award that
        // never gets it destroys itself.
        for(int i = 0; i < m_MyAwards.Count; i++)
        {
            m_MyAwards[i].LevelNumber = m_LevelNumber;
            m_MyAwards[i].TheMapController = m_MyMapController;
        }

        if(m_ActiveElement == null)
        {
            Log.ErrorOut("Missing active elements");
            return;
        }

        if(m_SubNode != 0)
        {
            m_mapNodeStatus.SetFlag((uint)MapNodeFlags.SubNode);
        }

        // The source starts at volume zero and Update raises it, so nothing is heard before the
        // first position check.
        if(m_BackgroundClip != null && m_BackgroundVolume > 0)
        {
            m_BackgroundAudioSource = gameObject.AddComponent<AudioSource>();
            m_BackgroundAudioSource.loop = true;
            m_BackgroundAudioSource.volume = 0;
            m_BackgroundAudioSource.pitch = m_BackgroundPitch;
            m_BackgroundAudioSource.clip = m_BackgroundClip;
            m_BackgroundAudioSource.Play();
        }

        m_FriendController = gameObject.GetComponentInChildren<MapScreenFreindController>();
        if(m_FriendController != null)
        {
            m_FriendController.SetLevel(m_LevelNumber);
        }

        if(m_ActiveElement != null)
        {
            m_ButtonHoverScale = m_ActiveElement.GetComponent<UIButtonScale>();
            if(m_ActiveElement.transform.parent != null)
            {
                m_PulseTween = m_ActiveElement.transform.parent.GetComponent<UITweener>();
            }
        }
    }

    /// <summary>
    /// Make sure the node display state is correct as soon as possible
    /// </summary>
    void Start()
    {
        ShowStartingState();
    }

    void Update()
    {
        if(MenuScene.IsAPopupActive())
        {
            return;
        }

        if (m_BackgroundAudioSource != null)
        {
            // Horizontal offset from the screen centre as a fraction of screen width. The parent's
            // x is added because the map scrolls by moving the parent. Example: an offset of 240
            // px on a 960 px screen with adjustment 1 gives 0.25.
            float dist = Mathf.Abs(transform.parent.localPosition.x + transform.localPosition.x) / UIRoot.GetPixelSizeAdjustment(this.gameObject) / Screen.width;
            // Beyond half a screen width the node is off screen, so it is silent.
            if (dist > 0.5f)
            {
                m_BackgroundAudioSource.volume = 0;
            }
            else
            {
                // Linear fade, full volume at the centre. Example: dist 0.25 with volume 0.1 gives
                // (1 - 0.5) * 0.1 = 0.05.
                float vol = (1 - (dist * 2)) * m_BackgroundVolume;
                m_BackgroundAudioSource.volume = vol;
            }
        }
    }

    /// <summary>
    /// On Click, shows the level info popup.
    /// </summary>
    public void OnClick()
    {
        // CreatePopup returns -1 on failure. In that case the node does nothing.
        int theID = MenuScene.Instance.CreatePopup("Popups/LevelInfoPopUp", true);
        if(theID != -1)
        {
            GameObject thePopupObject = MenuScene.Instance.GetPopupObject(theID);
            if(thePopupObject != null)
            {
                LevelInfoPopUp theInfoPopup = thePopupObject.GetComponent<LevelInfoPopUp>();
                if(theInfoPopup != null)
                {
                    theInfoPopup.SetLevel(m_LevelNumber, m_LevelToLoadName);
                }
            }
        }
    }
   

   

    /// <summary>
    /// Only the main node owns the level prefab, so sub nodes and invalid level numbers leave their
    /// children untouched.
    /// </summary>
    public void UpdatePrefab(bool bFromEditor = false, bool reloadPrefab = true)
    {
        if (!LevelMan.IsLevelNumberOK(m_LevelNumber))
        {
            return;
        }

        if (m_SubNode != 0)
        {
            return;
        }

        GameObject go = null;
        if (reloadPrefab)
        {
            string prefabPath = LevelMan.GetLevelPrefab(m_LevelNumber);
            if (prefabPath == null || prefabPath.Length == 0)
                return;

            GameObject levelPrefab = Resources.Load(prefabPath, typeof(GameObject)) as GameObject;

            if (levelPrefab != null)
            {                
                if (bFromEditor)
                {
                    // Destroy is deferred until the end of the frame, so childCount would never
                    // reach zero. This loop therefore depends on DestroyImmediate, which is used
                    // on the editor path.
                    while (this.transform.childCount > 0 )
                    {
                        this.transform.GetChild(0).gameObject.SetActive(false);
                        if (bFromEditor)
                        {
                            DestroyImmediate(this.transform.GetChild(0).gameObject);
                        }
                        else
                        {
                            Destroy(this.transform.GetChild(0).gameObject);
                        }
                    }
                }
                else
                {
                    // Destroy is deferred here, so iterating over the children is fine. Each child
                    // is deactivated first so it disappears this frame.
                    foreach (Transform theChild in this.transform)
                    {
                        theChild.gameObject.SetActive(false);
                        Destroy(theChild.gameObject);
                    }
                }

                GameObject newChild = NGUITools.AddChild(this.gameObject, levelPrefab);
                if (newChild != null)
                {
                    go = newChild;
                }
            }
        }
        else
        {
            // Assumes the level prefab is the first child. A node with no children throws here.
            go = this.transform.GetChild(0).gameObject;
        }

        if (go != null)
        {
            UIWidget widget = go.GetComponent<UIWidget>();
            widget.transform.localPosition = Vector3.zero;
            widget.SetAnchor(this.transform);

            // Find returns null for a missing child, and .gameObject on it throws, so the prefab
            // must contain children named Active, Inactive and UserView.
            m_ActiveElement = go.transform.Find("Active").gameObject;
            m_InactiveElement = go.transform.Find("Inactive").gameObject;

            m_UserView = go.transform.Find("UserView").gameObject;
            if( m_UserView != null)
            {
                m_UserViewScript = m_UserView.GetComponent<MapScreenFreindController>();
            }

			Transform levelNameTransform = m_ActiveElement.transform.Find("LevelName");
			if (levelNameTransform != null)
			{
				m_LevelName = levelNameTransform.gameObject.GetComponent<UILabel>();
			}
        }
    }

    /// <summary>
    /// Shows the Node status based on the state in the data manager.
    /// This is typically called after an achievement, boss level or features available message has been wiped, making the layers visible again.
    /// </summary>
    /// <returns>The length in seconds to wait before continuing to display the rest of the Map Nodes</returns>
    public float ShowChanges()
    {
        // A level may become selectable while the map is open, so it is checked again here.
        // Without progress data the node goes on with its current flags.
        if(!m_mapNodeStatus.IsFlagSet((uint)MapNodeFlags.Active))
        {
			if(null != PlayerProgressMan.Instance)
			{
            	// There are some extended level select rules, check these now
            	PlayerProgressMan.LevelData theData = PlayerProgressMan.Instance.GetLevelData(m_LevelNumber);
            	if(theData.IsLevelSelectable())
            	{
                	m_mapNodeStatus.SetFlag((uint)MapNodeFlags.Active, true);
            	}
            	else
            	{
                	// No need to stick around
                	return 0;
            	}
			}
        }

        if(!IsNodeVisible())
        {
            return 0.0f;
        }

        // Huzzah!
        // Time to start displaying the nodes one after the other
        if(!m_mapNodeStatus.IsFlagSet((uint)MapNodeFlags.Shown))
        {
            // The intro popup is requested only once, via the PopupShown flag. Returning before
            // Shown is set makes the next ShowChanges call reveal the node.
            if (!m_mapNodeStatus.IsFlagSet((uint)MapNodeFlags.PopupShown) && m_SubNode == 0)
            {
                // This is an unseen level and part of the level should be a popup explaining it or something, this is the first time around, show that popup
                string thePopup = LevelMan.GetPopupName(m_LevelNumber);
                if (thePopup.Length > 0)
                {
                    m_mapNodeStatus.SetFlag((uint)MapNodeFlags.PopupShown);

                    if (m_MyMapController != null)
                    {
                        m_MyMapController.PopupRequiredForLevel(m_LevelNumber, thePopup);
                        return 0.1f;
                    }
                }
            }

            if(m_ActiveElement != null)
            {
                m_ActiveElement.SetActive(true);
            }
            if(m_InactiveElement != null)
            {
                m_InactiveElement.SetActive(false);
            }
            if(m_UserViewScript != null)
            {
                m_UserViewScript.Show();
            }

            if(m_BecomingActiveClip != null && m_bPlayUnlockedSound == true)
            {
                NGUITools.PlaySound(m_BecomingActiveClip, m_ActiveVolume, m_ActivePitch);
            }

            m_mapNodeStatus.SetFlag((uint)MapNodeFlags.Shown);
            return m_TimeBetweenNodes;
        }

        // Show the map node sheep awards that have been flagged as visible
        float theSheepTime = 0.0f;
        // Reveals at most one award per call, stopping at the first one that returns a non-zero
        // delay. The caller is expected to call again after that delay.
        for (int i = 0; i < m_MyAwards.Count && theSheepTime == 0.0f; theSheepTime = m_MyAwards[i].ShowChanges(), i++)
        {
            // Nothing to do, chillin!
        }

        return theSheepTime;
    }

    /// <summary>
    /// Show the starting state, should be called once
    /// </summary>
    public void ShowStartingState()
    {
        bool bShowActive = false;
        bool bShowInactive = true;

        if (m_mapNodeStatus.IsFlagSet((uint)MapNodeFlags.Active) == true)
        {
            bShowActive = true;
            bShowInactive = false;
        }

        // Hidden levels show neither state, and their friend view is hidden too.
        if(IsNodeVisible() == false)
        {
            bShowActive = false;
            bShowInactive = false;
        }

        if(m_UserView != null && m_UserViewScript != null)
        {
            if(bShowActive == false && bShowInactive == false)
            {
                m_UserViewScript.Hide();
            }
            else
            {
                m_UserViewScript.Show();
            }
        }
        if(m_ActiveElement != null)
        {
            m_ActiveElement.SetActive(bShowActive);
        }
        if(m_InactiveElement != null)
        {
            m_InactiveElement.SetActive(bShowInactive);
        }
        // Nodes already active at start are marked Shown, so ShowChanges does not play their
        // unlock again.
        if(bShowActive == true)
        {
            m_mapNodeStatus.SetFlag((uint)MapNodeFlags.Shown);
        }
        foreach (MapNodeAward award in m_MyAwards)
        {
            award.ShowStartingState();
        }
    }

    /// <summary>
    /// Requires PlayerProgressMan.Instance, unlike Awake. This clears Shown and PopupShown, so
    /// unlocks and popups can replay.
    /// </summary>
    public void ResetState()
    {
        m_mapNodeStatus.ResetFlags();

        PlayerProgressMan.LevelData theData = PlayerProgressMan.Instance.GetLevelData(m_LevelNumber);
        m_mapNodeStatus.SetFlag((uint)MapNodeFlags.Active, theData.IsLevelSelectable());

        foreach (MapNodeAward award in m_MyAwards)
        {
            award.ResetState();
        }

        if(m_FriendController)
        {
            m_FriendController.Refresh();
        }
    }

    /// <summary>
    /// Applies one step of changes silently, then turns sounds on for later calls.
    /// </summary>
    public void ImmediateUpdate()
    {
        m_bPlayUnlockedSound = false;
        ShowChanges();
        m_bPlayUnlockedSound = true;
    }

    private UITweener m_PulseTween;
    private UIButtonScale m_ButtonHoverScale;
    public void SetPulse(bool pulse)
    {
        if (m_PulseTween == null)
        {
            return;
        }

        // Hover scaling is switched off while the node pulses, since both drive the same scale.
        if (pulse && !m_PulseTween.enabled)
        {
            m_PulseTween.style = UITweener.Style.PingPong;
            m_PulseTween.PlayForward();


            if (m_ButtonHoverScale != null)
            {
                m_ButtonHoverScale.enabled = false;
            }
        }
        else if (!pulse && m_PulseTween.enabled)
        {
            // A tween running forward is sent back to its start. Style Once makes it stop there
            // instead of ping-ponging.
            if (m_PulseTween.direction == AnimationOrTween.Direction.Forward)
            {
                m_PulseTween.PlayReverse();
            }

            m_PulseTween.style = UITweener.Style.Once;

            if (m_ButtonHoverScale != null)
            {
                m_ButtonHoverScale.enabled = true;
            }
        }
    }


    /// <summary>
    /// Gets the visibility state of the map node.
    /// </summary>
    /// <description>
    /// Non hidden levels are always visible
    /// </description>
    /// <returns>
    /// The visibility state for the node
    /// </returns>
    MapNodeVisibilityStatus GetVisibilityState()
    {
        if(LevelMan.IsHiddenLevel(m_LevelNumber) == false)
        {
            // Always show the map node
            return(MapNodeVisibilityStatus.Visible);
        }
        
        if(PlayerProgressMan.Instance != null)
        {
            PlayerProgressMan.LevelData theData = PlayerProgressMan.Instance.GetLevelData(m_LevelNumber);

            if (theData.IsLevelVisible() == true)
            {
                // The whole level is visible
                if (SaveData.GetInt("Level" + m_LevelNumber.ToString() + "WasHidden", 0) == 0)
                {
                    // The part two of the split boss is now visible
                    return(MapNodeVisibilityStatus.WasHiddenNowVisible);
                }
                
                return (MapNodeVisibilityStatus.Visible);
            }
            else
            {
                return (MapNodeVisibilityStatus.Hidden);
            }
        }

        return(MapNodeVisibilityStatus.Hidden);
    }

    /// <summary>
    /// Without progress data a node counts as not visible, which hides it in ShowStartingState.
    /// </summary>
    bool IsNodeVisible()
    {
        if (PlayerProgressMan.Instance == null)
            return false;

        PlayerProgressMan.LevelData theData = PlayerProgressMan.Instance.GetLevelData(m_LevelNumber);
        return theData.IsLevelVisible();
    }
}
