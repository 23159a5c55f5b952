using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the count of the level's sheep: those placed in the level, those the spawners have
/// released, and those still waiting in the spawners. A sheep is in play while its object is
/// active; dead and exited sheep switch themselves off. Also picks the death and explosion effects
/// for the gore setting. One per level scene.
/// </summary>
public class SheepMan : MonoBehaviour
{
	private static SheepMan m_Instance = null;
	public static SheepMan Instance { get { return m_Instance; } }

	private List<Sheep> m_Sheep = new List<Sheep>();
	private SheepSpawner[] m_Spawners = new SheepSpawner[0];
	private int m_NumSavedSheep = 0;
	private bool m_GoreOn = false;

	void Awake()
	{
		m_Instance = this;

		// Gore is on only when the saved value is exactly 1, as in the options screen.
		m_GoreOn = SaveData.GetInt("GoreStatus", 0) == 1;
	}

	void Start()
	{
		// The sheep placed in the level are all awake by now; spawned ones are registered as they
		// are released.
		foreach (Sheep sheep in FindObjectsOfType<Sheep>())
		{
			RegisterSheep(sheep);
		}
		m_Spawners = FindObjectsOfType<SheepSpawner>();
		Log.DebugOut("SheepMan::Start - " + m_Sheep.Count + " sheep placed, " + GetNumUnspawnedSheep() + " in " + m_Spawners.Length + " spawners");
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
			// The sheep ids restart with each level.
			Sheep.s_id = 1;
		}
	}

	public void RegisterSheep(Sheep sheep)
	{
		if (sheep != null && !m_Sheep.Contains(sheep))
		{
			m_Sheep.Add(sheep);
		}
	}

	// Called by an exit each time a sheep passes through it.
	public void OnSheepSaved()
	{
		m_NumSavedSheep++;
		Log.DebugOut("SheepMan::OnSheepSaved - " + m_NumSavedSheep + " saved");
	}

	public int GetNumSavedSheep()
	{
		return m_NumSavedSheep;
	}

	public int GetNumUnspawnedSheep()
	{
		int numUnspawned = 0;
		foreach (SheepSpawner spawner in m_Spawners)
		{
			if (spawner != null)
			{
				numUnspawned += spawner.GetNumUnspawnedSheep();
			}
		}
		return numUnspawned;
	}

	public int GetNumInPlaySheep()
	{
		int numInPlay = 0;
		foreach (Sheep sheep in m_Sheep)
		{
			if (IsInPlay(sheep))
			{
				numInPlay++;
			}
		}
		return numInPlay;
	}

	public int GetNumSheepWithAbility(Sheep.AbilityFlags ability)
	{
		int numWithAbility = 0;
		foreach (Sheep sheep in m_Sheep)
		{
			if (IsInPlay(sheep) && sheep.DoesHaveAbility(ability))
			{
				numWithAbility++;
			}
		}
		return numWithAbility;
	}

	// True when the point lies on a sheep in play, within its collision box (depth is ignored).
	public bool IsSheepAtPoint(Vector3 point)
	{
		return GetSheepAtPoint(point) != null;
	}

	public Sheep GetSheepAtPoint(Vector3 point)
	{
		foreach (Sheep sheep in m_Sheep)
		{
			if (IsInPlay(sheep))
			{
				BoxCollider2D box = sheep.GetComponent<BoxCollider2D>();
				if (box != null)
				{
					Vector3 centre = box.bounds.center;
					Vector3 extents = box.bounds.extents;
					if (Mathf.Abs(point.x - centre.x) <= extents.x && Mathf.Abs(point.y - centre.y) <= extents.y)
					{
						return sheep;
					}
				}
			}
		}
		return null;
	}

	// The sheep in play, for handing out abilities.
	public List<Sheep> GetInPlaySheep()
	{
		List<Sheep> inPlay = new List<Sheep>();
		foreach (Sheep sheep in m_Sheep)
		{
			if (IsInPlay(sheep))
			{
				inPlay.Add(sheep);
			}
		}
		return inPlay;
	}

	public void SetGoreStatus(bool goreOn)
	{
		m_GoreOn = goreOn;
		Log.DebugOut("SheepMan::SetGoreStatus - " + goreOn);
	}

	public ParticleEffect GetDeathEffectType()
	{
		return m_GoreOn ? ParticleEffect.SheepBloodyDeath : ParticleEffect.SheepDeath;
	}

	public ParticleEffect GetExplosionEffectType()
	{
		return m_GoreOn ? ParticleEffect.SheepBloodyExplode : ParticleEffect.SheepExplode;
	}

	private bool IsInPlay(Sheep sheep)
	{
		// A destroyed sheep compares equal to null.
		return sheep != null && sheep.gameObject.activeInHierarchy;
	}
}
