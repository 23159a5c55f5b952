using UnityEngine;

/// <summary>
/// Moves the camera along a path of points over a time, at an even speed along the path, for the
/// level's intro fly-over (GameState_IntroCamera plays it and waits for it to stop). The camera
/// keeps its depth; only its x and y follow the path.
/// </summary>
public class CameraPathMover : MonoBehaviour
{
    [Tooltip("The points the camera passes through, in order")]
    public Transform[] m_PathPoints = new Transform[0];
    [Tooltip("Seconds from the first point to the last")]
    public float m_Duration = 3.0f;
    [Tooltip("The camera to move; the main camera if not set")]
    public Camera m_Camera;

    private bool m_Playing = false;
    private float m_Time = 0.0f;
    private float m_PathLength = 0.0f;

    public void play()
    {
        if (m_Camera == null)
        {
            m_Camera = Camera.main;
        }
        if (m_Camera == null || m_PathPoints == null || m_PathPoints.Length == 0)
        {
            Log.ErrorOut("CameraPathMover::play - needs a camera and at least one path point");
            return;
        }

        m_PathLength = 0.0f;
        for (int i = 1; i < m_PathPoints.Length; i++)
        {
            m_PathLength += Flat(m_PathPoints[i].position - m_PathPoints[i - 1].position).magnitude;
        }

        m_Time = 0.0f;
        m_Playing = true;
        MoveCamera(0.0f);
        Log.DebugOut("CameraPathMover::play - " + m_PathPoints.Length + " points over " + m_Duration + "s");
    }

    public void stop()
    {
        m_Playing = false;
    }

    public bool isPlaying()
    {
        return m_Playing;
    }

    void Update()
    {
        if (!m_Playing)
        {
            return;
        }

        m_Time += Time.deltaTime;
        float fraction = m_Duration > 0.0f ? Mathf.Clamp01(m_Time / m_Duration) : 1.0f;
        MoveCamera(fraction);
        if (fraction >= 1.0f)
        {
            m_Playing = false;
        }
    }

    /// <summary>
    /// Places the camera the given fraction of the way along the path.
    /// </summary>
    private void MoveCamera(float fraction)
    {
        Vector3 point = m_PathPoints[m_PathPoints.Length - 1].position;
        float distance = fraction * m_PathLength;
        for (int i = 1; i < m_PathPoints.Length; i++)
        {
            Vector3 from = m_PathPoints[i - 1].position;
            Vector3 to = m_PathPoints[i].position;
            float length = Flat(to - from).magnitude;
            if (distance <= length && length > 0.0f)
            {
                point = Vector3.Lerp(from, to, distance / length);
                break;
            }
            distance -= length;
        }

        Vector3 cameraPos = m_Camera.transform.position;
        m_Camera.transform.position = new Vector3(point.x, point.y, cameraPos.z);
    }

    private static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, v.y, 0.0f);
    }
}
