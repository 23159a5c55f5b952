using UnityEngine;
using System.Collections;

/// <summary>
/// Owns the front end's map screen. The map is built once from its view and then kept, hidden
/// under this object, while the game plays a level: so when the map shows again its nodes still
/// hold what they showed before, and play the unlocks, stars and fleeces won since. MenuScene
/// borrows it as the "Menus/MapScreen" menu through GetMenu and SetMenuParent. One of the first
/// scene's managers, kept between scenes.
/// </summary>
public class MapMan : MonoBehaviour
{
    private const string kMapScreenPrefab = "Menus/MapScreen";

    private static MapMan m_instance = null;
    public static MapMan instance
    {
        get { return m_instance; }
    }

    private GameObject m_Menu = null;
    private MapController m_MapController = null;
    private bool m_bLoading = false;

    void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    /// <summary>
    /// Builds the map screen if it has not been built yet; GetMenu returns null until it is. With
    /// bAsync the work is spread over frames (the view is loaded one frame and made the next), so
    /// a preloader can keep its loading animation going meanwhile.
    /// </summary>
    public void PreloadMenu(bool bAsync)
    {
        if (m_Menu != null || m_bLoading)
        {
            return;
        }

        if (bAsync)
        {
            StartCoroutine(LoadMenu());
        }
        else
        {
            BuildMenu(Resources.Load(kMapScreenPrefab, typeof(GameObject)) as GameObject);
        }
    }

    private IEnumerator LoadMenu()
    {
        m_bLoading = true;
        GameObject prefab = Resources.Load(kMapScreenPrefab, typeof(GameObject)) as GameObject;
        yield return null;
        BuildMenu(prefab);
        m_bLoading = false;
    }

    /// <summary>
    /// Made active, so the map and its nodes wake up now and read the progress as it is before
    /// any level is played, then hidden until a menu takes it.
    /// </summary>
    private void BuildMenu(GameObject prefab)
    {
        if (prefab == null)
        {
            Log.ErrorOut("MapMan::PreloadMenu - could not load " + kMapScreenPrefab);
            return;
        }

        m_Menu = NGUITools.AddChild(gameObject, prefab);
        if (m_Menu == null)
        {
            Log.ErrorOut("MapMan::PreloadMenu - could not create " + kMapScreenPrefab);
            return;
        }
        m_MapController = m_Menu.GetComponentInChildren<MapController>();
        if (m_MapController == null)
        {
            Log.ErrorOut("MapMan::PreloadMenu - " + kMapScreenPrefab + " has no MapController");
        }
        m_Menu.SetActive(false);
        Log.DebugOut("MapMan::PreloadMenu - map screen built");
    }

    public GameObject GetMenu()
    {
        return m_Menu;
    }

    /// <summary>
    /// Given to a menu, the map goes back to the current level and starts showing its changes;
    /// given back to this object, it drops its tutorial hint and hides until it is wanted again.
    /// </summary>
    public void SetMenuParent(GameObject parent)
    {
        if (m_Menu == null || parent == null)
        {
            return;
        }

        m_Menu.transform.parent = parent.transform;
        if (parent == gameObject)
        {
            if (m_MapController != null)
            {
                m_MapController.DeleteTutorialPrefabs();
            }
            m_Menu.SetActive(false);
        }
        else
        {
            StartUpdatingNodes();
        }
    }

    /// <summary>
    /// Resets the map to the current level and has its nodes show what changed in the progress,
    /// one after another.
    /// </summary>
    public void StartUpdatingNodes()
    {
        if (m_MapController != null)
        {
            m_MapController.ResetMap();
        }
    }
}
