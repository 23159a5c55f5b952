/*
 * Plays a sequence of localized text stages on a child TextMesh in a coroutine. The text is hidden
 * during an initial delay and after the last stage, unless the sequence loops. Timing uses
 * RealTime.deltaTime. m_CoroutineActive tracks whether the coroutine is running, so OnEnable and
 * Restart can start it again.
 */
using UnityEngine;
using System.Collections;

public class InteractiveTutorialText : MonoBehaviour
{
	[System.Serializable]
	public struct TextStage
	{
		public string m_Text;
		public float m_Duration;
	}

	public float m_InitialDelay = 0.0f;
	public TextStage[] m_Stages;
	public bool m_loop = false;

	private TextMesh m_TextMesh;
	private bool m_CoroutineActive = false;




	// Use this for initialization
	void Start()
	{
		m_TextMesh = GetComponentInChildren<TextMesh>();

		if (m_TextMesh != null)
		{
			StartCoroutine("UpdateText");
		}
	}

	void OnEnable()
	{
		// On first activation OnEnable runs before Start, while m_TextMesh is still null, so only
		// a later re-enable starts the coroutine here.
		if (m_TextMesh != null && !m_CoroutineActive)
		{
			StartCoroutine("UpdateText");
		}
	}

	void OnDisable()
	{
		StopCoroutine("UpdateText");
		m_CoroutineActive = false;
	}

	IEnumerator UpdateText()
	{
		Log.DebugLorveza("InteractiveTutorialText: Start coroutione");

		m_CoroutineActive = true;

		if (m_TextMesh != null)
		{
			do
			{
				if (m_InitialDelay != 0.0f)
				{
					float timer = 0.0f;
					EnableTextMesh(false);

					while (timer <= m_InitialDelay)
					{
						yield return null;
						timer += RealTime.deltaTime;
					}
				}

				EnableTextMesh(true);

				foreach (TextStage stage in m_Stages)
				{
					// Set the text.
					m_TextMesh.text = TextMan.Instance.GetText(stage.m_Text);

					// Wait
					float timer = 0.0f;
					// Example: stages of 2 and 3 seconds show for about 5 seconds in total, plus
					// one extra frame per stage and one at the end of each pass.
					while (timer < stage.m_Duration)
					{
						yield return null;
						timer += RealTime.deltaTime;
					}
					yield return null;
				}

				yield return null;

			} while (m_loop);

			EnableTextMesh(false);
		}

		m_CoroutineActive = false;
	}

	public void Restart()
	{
		// Stops the text if it is still running, then starts it again from the first stage, also
		// after a sequence that has finished.
		if (m_TextMesh != null && m_CoroutineActive)
		{
			// Stopping by name ends every UpdateText coroutine on this component, so the fresh one
			// starts from the first stage.
			StopCoroutine("UpdateText");
		}

		if (m_TextMesh != null)
		{
			StartCoroutine("UpdateText");
		}
	}

	private void EnableTextMesh( bool enable ) 
	{
		if ( m_TextMesh != null && m_TextMesh.renderer != null )
		{
			m_TextMesh.renderer.enabled = enable;
		}
	}
}
