using UnityEngine;

/// <summary>
/// The fuse shown over an exploding sheep. Its animation is not played but held at the point of
/// the countdown that the sheep sets: 0 is a fresh fuse, 1 the moment of the blast.
/// </summary>
public class SheepExplodeTimer : MonoBehaviour
{
	[Tooltip("The countdown clip, sampled rather than played")]
	public string m_ClipName = "Take 001";

	private Animation m_Animation;

	public void SetNormalizedTime(float normalizedTime)
	{
		// Found on first use: the sheep switches the timer on just before setting it.
		if (m_Animation == null)
		{
			m_Animation = GetComponentInChildren<Animation>(true);
		}
		if (m_Animation == null || m_Animation[m_ClipName] == null)
		{
			return;
		}

		// Sampled with the clip then disabled, so the fuse stays where the countdown is.
		AnimationState countdown = m_Animation[m_ClipName];
		countdown.normalizedTime = Mathf.Clamp01(normalizedTime);
		countdown.weight = 1.0f;
		countdown.enabled = true;
		m_Animation.Sample();
		countdown.enabled = false;
	}
}
