using UnityEngine;

/// <summary>
/// The level's clock. It runs in scaled time, so a soft pause stops it, from when play begins (the
/// InGame state) up to the level's time limit. Finishing within the target time wins the time
/// star. One in each level scene, with the level's limits.
/// </summary>
public class GameTimerMan : MonoBehaviour
{
    [Tooltip("Seconds the level lasts; the game is over when they have run out")]
    public float m_TimeLimit = 120.0f;
    [Tooltip("Seconds of play within which the level wins the time star")]
    public float m_TargetTime = 60.0f;

    private static GameTimerMan m_Instance = null;
    public static GameTimerMan Instance
    {
        get { return m_Instance; }
    }

    private float m_TimePlayed = 0.0f;
    private bool m_TimerStarted = false;

    public bool TimerStarted
    {
        get { return m_TimerStarted; }
    }

    void Awake()
    {
        m_Instance = this;
    }

    void Start()
    {
        // Every object of the level is awake by now, so the progress can find what the level holds
        if (PlayerProgressMan.Instance != null)
        {
            PlayerProgressMan.Instance.OnLevelStarted();
        }
    }

    void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    void Update()
    {
        if (GameStateMan.instance == null || GameStateMan.instance.GetCurrentStateType() != GameStateMan.GameStateTypesEnum.InGame)
        {
            return;
        }

        if (!m_TimerStarted)
        {
            m_TimerStarted = true;
            Log.DebugOut("GameTimerMan - timer started, limit " + m_TimeLimit + "s, target " + m_TargetTime + "s");
        }
        m_TimePlayed = Mathf.Min(m_TimePlayed + Time.deltaTime, m_TimeLimit);
    }

    public float GetTimePlayed()
    {
        return m_TimePlayed;
    }

    public float GetTimeLeft()
    {
        return Mathf.Max(0.0f, m_TimeLimit - m_TimePlayed);
    }

    public float GetTargetTime()
    {
        return m_TargetTime;
    }
}
