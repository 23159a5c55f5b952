using UnityEngine;

/// <summary>
/// The level's way out. A sheep that enters its trigger (tagged SheepExit) is pulled towards the
/// exit point and counts as saved once it has passed it.
/// </summary>
public class SheepExit : MonoBehaviour
{
	[Tooltip("The point the sheep are pulled into. The exit's own position if not set")]
	public Transform m_ExitPoint;
	[Tooltip("Played each time a sheep is saved")]
	public AudioClip m_ExitSound;

	private AudioSource m_Audio;

	void Start()
	{
		m_Audio = GetComponent<AudioSource>();
	}

	// From the given position to the exit point, in the plane of the level.
	public Vector2 GetVectorToExit(Vector3 fromPosition)
	{
		Vector3 exitPosition = m_ExitPoint != null ? m_ExitPoint.position : transform.position;
		return new Vector2(exitPosition.x - fromPosition.x, exitPosition.y - fromPosition.y);
	}

	public float GetSqrDistanceToExit(Vector3 fromPosition)
	{
		return GetVectorToExit(fromPosition).sqrMagnitude;
	}

	// Called by the sheep as it leaves the level through this exit.
	public void OnSheepExit()
	{
		Log.DebugOut("SheepExit::OnSheepExit - " + name);
		if (SheepMan.Instance != null)
		{
			SheepMan.Instance.OnSheepSaved();
		}
		if (m_Audio != null && m_ExitSound != null)
		{
			m_Audio.PlayOneShot(m_ExitSound);
		}
	}
}
