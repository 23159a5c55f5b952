using UnityEngine;

/// <summary>
/// The effect a menu button plays when it is clicked: the tweens on this object and its children,
/// each played from its start. The object is shown first, so it may sit hidden until clicked.
/// </summary>
public class ButtonClickEffect : MonoBehaviour
{
	public void PlayEffect()
	{
		gameObject.SetActive(true);

		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		foreach (UITweener tween in tweens)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}
}
