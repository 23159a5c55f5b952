/*
 * PlayImpact starts every child Animation and sets a flag. The next Update rewinds any that are no
 * longer playing and clears the flag.
 */
using UnityEngine;

public class ResultsScreenStarAnim : MonoBehaviour
{
	private Animation[] m_ImpactAnims;
	public AudioClip m_ImpactSound;
	private bool m_bPlayed;

	private void Awake()
	{
		this.m_ImpactAnims = base.gameObject.GetComponentsInChildren<Animation>();
	}

	private void Update()
	{
		if (!this.m_bPlayed)
		{
			return;
		}
		for (int i = 0; i < this.m_ImpactAnims.Length; i++)
		{
			Animation animation = this.m_ImpactAnims[i];
			if (animation != null && !animation.isPlaying)
			{
				animation.Rewind();
			}
		}
		this.m_bPlayed = false;
	}

	public void PlayImpact()
	{
		for (int i = 0; i < this.m_ImpactAnims.Length; i++)
		{
			Animation animation = this.m_ImpactAnims[i];
			if (animation != null)
			{
				animation.Play();
			}
		}
		this.m_bPlayed = true;
	}
}
