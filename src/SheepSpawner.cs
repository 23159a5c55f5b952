using UnityEngine;

/// <summary>
/// Releases the level's sheep from the sheep prefab, one every m_SpawnInterval seconds of game
/// time once play has begun, until m_NumSheep have come out. Each sheep is handed to SheepMan as
/// it appears.
/// </summary>
public class SheepSpawner : MonoBehaviour
{
	[Header("Sheep")]
	public GameObject m_SheepPrefab;
	[Tooltip("How many sheep this spawner releases")]
	public int m_NumSheep = 10;
	[Tooltip("Where the sheep appear. The spawner's own position if not set")]
	public Transform m_SpawnPoint;
	public Sheep.FacingDirection m_FacingDirection = Sheep.FacingDirection.Right;
	public Vector2 m_InitialVelocity = Vector2.zero;

	[Header("Timing")]
	[Tooltip("Game time from the start of play to the first sheep")]
	public float m_StartDelay = 0.5f;
	[Tooltip("Game time between sheep")]
	public float m_SpawnInterval = 1.5f;

	private int m_NumSpawned = 0;
	private float m_TimeToNextSheep;

	void Start()
	{
		m_TimeToNextSheep = m_StartDelay;
	}

	void Update()
	{
		if (m_NumSpawned >= m_NumSheep || m_SheepPrefab == null)
		{
			return;
		}

		// Sheep come out only during play, not behind the intro camera or the tutorials before it.
		if (GameStateMan.instance != null && GameStateMan.instance.GetCurrentStateType() != GameStateMan.GameStateTypesEnum.InGame)
		{
			return;
		}

		// Scaled time, so a soft pause holds the queue as well.
		m_TimeToNextSheep -= Time.deltaTime;
		if (m_TimeToNextSheep <= 0.0f)
		{
			m_TimeToNextSheep += m_SpawnInterval;
			SpawnSheep();
		}
	}

	public int GetNumUnspawnedSheep()
	{
		return Mathf.Max(m_NumSheep - m_NumSpawned, 0);
	}

	// True when the point lies within the spawner's box (depth is ignored).
	public bool IsPointInSpawner(Vector3 point)
	{
		BoxCollider2D box = GetComponent<BoxCollider2D>();
		if (box == null)
		{
			return false;
		}
		Vector3 centre = box.bounds.center;
		Vector3 extents = box.bounds.extents;
		return Mathf.Abs(point.x - centre.x) <= extents.x && Mathf.Abs(point.y - centre.y) <= extents.y;
	}

	private void SpawnSheep()
	{
		Vector3 position = m_SpawnPoint != null ? m_SpawnPoint.position : transform.position;
		GameObject sheepObject = Instantiate(m_SheepPrefab, position, Quaternion.identity) as GameObject;
		m_NumSpawned++;
		if (sheepObject == null)
		{
			return;
		}

		// Set before the sheep's Start, which reads them.
		Sheep sheep = sheepObject.GetComponent<Sheep>();
		if (sheep != null)
		{
			sheep.m_InitialFacingDirection = m_FacingDirection;
			sheep.m_InitialVelocity = m_InitialVelocity;
			if (SheepMan.Instance != null)
			{
				SheepMan.Instance.RegisterSheep(sheep);
			}
		}

		AudioSource spawnSound = GetComponent<AudioSource>();
		if (spawnSound != null && spawnSound.clip != null)
		{
			spawnSound.Play();
		}

		Log.DebugOut("SheepSpawner::SpawnSheep - " + m_NumSpawned + " of " + m_NumSheep);
	}
}
