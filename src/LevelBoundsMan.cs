using UnityEngine;

/// <summary>
/// The level's vertical limits. Sheep and formations that leave them are out of play, and the
/// formation cursor's rays reach down to MinY. One per level scene.
/// </summary>
public class LevelBoundsMan : MonoBehaviour
{
	[Tooltip("Anything below this height has fallen out of the level")]
	public float m_MinY = -20.0f;
	[Tooltip("Anything above this height has been thrown out of the level")]
	public float m_MaxY = 40.0f;

	private static LevelBoundsMan m_Instance = null;
	public static LevelBoundsMan Instance { get { return m_Instance; } }

	public float MinY { get { return m_MinY; } }
	public float MaxY { get { return m_MaxY; } }

	void Awake()
	{
		m_Instance = this;

		// Reversed limits are swapped, so MinY is never above MaxY.
		if (m_MinY > m_MaxY)
		{
			float temp = m_MinY;
			m_MinY = m_MaxY;
			m_MaxY = temp;
		}
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}
}
