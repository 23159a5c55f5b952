using UnityEngine;

/// <summary>
/// Sets off explosions: the effect and sound at the explosion's centre, and a blast to every
/// IBlastable within its radius. The blast is strongest at the centre and fades to nothing at the
/// edge, pushing away from the centre. One per level scene.
/// </summary>
public class ExplosionMan : MonoBehaviour
{
	[Tooltip("Played for explosions that bring no sound of their own")]
	public AudioClip m_DefaultExplosionSound;

	private static ExplosionMan m_Instance = null;
	public static ExplosionMan Instance { get { return m_Instance; } }

	private AudioSource m_Audio;

	void Awake()
	{
		m_Instance = this;

		m_Audio = GetComponent<AudioSource>();
		if (m_Audio == null)
		{
			m_Audio = gameObject.AddComponent<AudioSource>();
			m_Audio.playOnAwake = false;
			m_Audio.loop = false;
		}
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	public void CreateExplosion(IDamage damage, ParticleEffect effect, AudioClip sound = null)
	{
		Vector3 centre = damage.ExpLocation;
		Log.DebugOut("ExplosionMan::CreateExplosion - " + effect + " at " + centre + ", radius " + damage.ExpRadius);

		if (ParticlesMan.Instance != null)
		{
			ParticlesMan.Instance.PlayEffect(effect, centre);
		}

		AudioClip clip = sound != null ? sound : m_DefaultExplosionSound;
		if (clip != null)
		{
			m_Audio.PlayOneShot(clip);
		}

		// Gathered before any blast, since a blasted crate sets off its own explosion straight
		// away.
		Object[] behaviours = FindObjectsOfType(typeof(MonoBehaviour));
		float radius = damage.ExpRadius;
		foreach (Object behaviour in behaviours)
		{
			IBlastable blastable = behaviour as IBlastable;
			MonoBehaviour target = behaviour as MonoBehaviour;
			// The source does not blast itself.
			if (blastable == null || target == null || ReferenceEquals(behaviour, damage))
			{
				continue;
			}

			Vector3 offset = target.transform.position - centre;
			offset.z = 0.0f;
			float distance = offset.magnitude;
			if (distance > radius)
			{
				continue;
			}

			// Example: a sheep's blast (13 at the centre, radius 6) gives 6.5 at 3 units away.
			float blastDamage = radius > 0.0f ? damage.ExpDamage * (1.0f - distance / radius) : damage.ExpDamage;
			Vector3 direction = distance > 0.0f ? offset / distance : new Vector3(0.0f, 1.0f, 0.0f);
			blastable.Blast(blastDamage, direction);
		}
	}
}
