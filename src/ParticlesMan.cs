using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the level's one-off particle effects (deaths, explosions, dust) at a position. The effect
/// prefabs are listed in ParticleEffect order. Finished instances are kept and played again, so an
/// effect is only created when all its instances are busy. One per level scene.
/// </summary>
public class ParticlesMan : MonoBehaviour
{
	[Tooltip("One prefab per ParticleEffect, in the same order as the enum")]
	public GameObject[] m_EffectPrefabs = new GameObject[(int)ParticleEffect.NumEffects];

	private static ParticlesMan m_Instance = null;
	public static ParticlesMan Instance { get { return m_Instance; } }

	private List<GameObject>[] m_EffectInstances = new List<GameObject>[(int)ParticleEffect.NumEffects];

	void Awake()
	{
		m_Instance = this;
		for (int i = 0; i < m_EffectInstances.Length; i++)
		{
			m_EffectInstances[i] = new List<GameObject>();
		}
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	public void PlayEffect(ParticleEffect effect, Vector3 position)
	{
		int index = (int)effect;
		if (index < 0 || index >= m_EffectInstances.Length || index >= m_EffectPrefabs.Length || m_EffectPrefabs[index] == null)
		{
			Log.DebugOut("ParticlesMan::PlayEffect - no prefab for " + effect);
			return;
		}

		GameObject instance = null;
		List<GameObject> instances = m_EffectInstances[index];
		// Instances destroyed along with other objects are dropped.
		instances.RemoveAll(item => item == null);
		foreach (GameObject candidate in instances)
		{
			if (!IsPlaying(candidate))
			{
				instance = candidate;
				break;
			}
		}

		if (instance == null)
		{
			instance = Instantiate(m_EffectPrefabs[index], position, Quaternion.identity) as GameObject;
			if (instance == null)
			{
				return;
			}
			instance.transform.parent = transform;
			instances.Add(instance);
		}

		instance.transform.position = position;
		instance.SetActive(true);
		foreach (ParticleSystem particles in instance.GetComponentsInChildren<ParticleSystem>(true))
		{
			particles.Play();
		}
	}

	private bool IsPlaying(GameObject instance)
	{
		foreach (ParticleSystem particles in instance.GetComponentsInChildren<ParticleSystem>(true))
		{
			if (particles.isPlaying)
			{
				return true;
			}
		}
		return false;
	}
}
