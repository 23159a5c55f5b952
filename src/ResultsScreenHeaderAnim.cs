/*
 * Plays an impact animation while fading its mesh renderers' alpha, then hides the animation
 * object when it stops. Awake records each renderer's starting alpha and sets the speed and fade
 * rate; PlayAnim restores the alphas and starts the animation; Update fades it out and hides it.
 */
using UnityEngine;

public class ResultsScreenHeaderAnim : MonoBehaviour
{
	public Animation m_ImpactAnim;
	private MeshRenderer[] m_Renderers;
	private float[] m_Alphas;
	private float alphaStep;
	public float alphaDuration = 0.6f;
	private bool m_bPlayed;

	private void Awake()
	{
		this.m_Renderers = this.m_ImpactAnim.GetComponentsInChildren<MeshRenderer>(true);
		this.m_Alphas = new float[this.m_Renderers.Length];
		for (int i = 0; i < this.m_Renderers.Length; i++)
		{
			this.m_Alphas[i] = this.m_Renderers[i].material.GetColor("_Color").a;
		}
		this.m_ImpactAnim["Take 001"].speed = 0.75f;
		// The default 0.6 s becomes 0.9 s, so an alpha of 1 fades at about 1.11 per second.
		this.alphaDuration *= 1.5f;
		this.alphaStep = 1f / this.alphaDuration;
	}

	private void Update()
	{
		// Clearing m_bPlayed here lets PlayAnim run again.
		if (this.m_bPlayed && !this.m_ImpactAnim.isPlaying)
		{
			this.m_ImpactAnim.gameObject.SetActive(false);
			this.m_bPlayed = false;
		}
		if (this.m_ImpactAnim.isPlaying)
		{
			for (int i = 0; i < this.m_Renderers.Length; i++)
			{
				Color color = this.m_Renderers[i].material.GetColor("_Color");
				float a = color.a - this.alphaStep * RealTime.deltaTime;
				// Alpha is clamped at zero; PlayAnim restores it for a replay.
				a = ((a >= 0f) ? a : 0f);
				this.m_Renderers[i].material.SetColor("_Color", new Color(color.r, color.g, color.b, a));
			}
		}
	}

	public void PlayAnim()
	{
		if (!this.m_bPlayed)
		{
			for (int i = 0; i < this.m_Renderers.Length; i++)
			{
				Color color = this.m_Renderers[i].material.GetColor("_Color");
				this.m_Renderers[i].material.SetColor("_Color", new Color(color.r, color.g, color.b, this.m_Alphas[i]));
			}
			this.m_ImpactAnim.gameObject.SetActive(true);
			this.m_ImpactAnim.Play();
			this.m_bPlayed = true;
		}
	}
}
