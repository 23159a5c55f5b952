using UnityEngine;
using ChartboostSDK;

/// <summary>
/// Asks Chartboost from the start to cache its "More Apps" page (the other games); the other
/// games button is enabled only while the page is cached.
/// </summary>
public class ChartboostMan : MonoBehaviour
{
    private static ChartboostMan m_Instance = null;
    public static ChartboostMan Instance { get { return m_Instance; } }

    private void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        Chartboost.cacheMoreApps();
    }

    public bool IsMoreAppsCached()
    {
        return Chartboost.hasMoreApps();
    }
}
