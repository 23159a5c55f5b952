/*
 * Plays a random clip from audioClips on the chosen NGUI event, avoiding the clip played last when
 * another non-null clip exists. canPlay requires the component to be enabled, at least one entry,
 * and any UIButton on the object to be enabled.
 */
using UnityEngine;

/// <summary>
/// Attach this script to a button and it will play the specified sound when the button gets clicked on.
/// </summary>

[AddComponentMenu("Flockers/Frontend/Setup/Play RandomSound")]
public class UIPlaySoundRandom : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom,
	}
	
	public AudioClip[] audioClips;
	public Trigger trigger = Trigger.OnClick;
	[Range(0f, 1f)] public float volume = 1f;
	[Range(0f, 2f)] public float pitch = 1f;
	
	bool mIsOver = false;
	/// <summary>
	/// Index of the clip played last; -1 before the first play.
	/// </summary>
	private int lastCliplayed = -1;

	bool canPlay
	{
		get
		{
			if (!enabled) return false;
			
			if (audioClips.Length == 0) 
				return false;
			
			UIButton btn = GetComponent<UIButton>();
			return (btn == null || btn.isEnabled);
		}
	}
	
	void OnHover (bool isOver)
	{
		if (trigger == Trigger.OnMouseOver)
		{
			// For the hover trigger, repeats of the same hover state are ignored, so one hover
			// plays once.
			if (mIsOver == isOver) return;
			mIsOver = isOver;
		}

		if (canPlay && (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut))
			Play();
	}
	
	void OnPress (bool isPressed)
	{
		if (trigger == Trigger.OnPress)
		{
			// For the press trigger, the same flag tracks the pressed state, so repeats are
			// ignored.
			if (mIsOver == isPressed) return;
			mIsOver = isPressed;
		}

		if (canPlay && (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease))
			Play();
	}
	
	void OnClick ()
	{
		if (canPlay && trigger == Trigger.OnClick)
			Play();
	}

	void OnSelect (bool isSelected)
	{
		// Selection counts as hovering only under controller input; losing selection is always
		// passed on as the pointer leaving.
		if (canPlay && (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller)) 
			OnHover(isSelected);
	}
	
	public void Play ()
	{
		int clips = audioClips.Length;
		// Gathers indices of non-null clips other than the last one played; a single clip stays
		// eligible. With clips A, B and null and last 0, only 1 remains and B plays.
		int[] sounds = new int[clips];
		int index = 0;
		for (int i = 0; i < clips ; ++i)
		{
			if (audioClips[i] != null)
			{
				if (lastCliplayed != i || clips == 1)
				{
					sounds[index] = i;
					index++;
				}
			}
		}
		// The last played clip plays again when no other clip is set.
		if (index == 0 && lastCliplayed >= 0 && lastCliplayed < clips && audioClips[lastCliplayed] != null)
			sounds[index++] = lastCliplayed;
		// Nothing plays when every clip is null.
		if (index > 0)
		{
			lastCliplayed = sounds[Random.Range(0, index)]; 
			NGUITools.PlaySound(audioClips[lastCliplayed], volume, pitch);	
		}
	}
}
