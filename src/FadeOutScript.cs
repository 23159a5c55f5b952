/*
 * Fades every Renderer under this object to transparent over m_FadeTime seconds after waiting
 * m_PreFadeDelay, then disables them; StartFade starts this once and ignores later calls or an
 * object with no renderers.
 */
using UnityEngine;
using System.Collections;

public class FadeOutScript : MonoBehaviour
{
  public float m_FadeTime = 0.5f;
  public float m_PreFadeDelay;
  private Renderer[] m_rendererList;
  private bool m_FadeStarted;
  void Awake()
  {
    m_rendererList = GetComponentsInChildren<Renderer>();
  }

  public void StartFade()
  {
    if (m_FadeStarted)
    {
      return;
    }
    
    if (m_rendererList == null
        || m_rendererList.Length <= 0)
    {
      return;
    }
    
    StartCoroutine("FadeOut");
    m_FadeStarted = true;
  }

  IEnumerator FadeOut()
  {
    yield return (new WaitForSeconds(m_PreFadeDelay));
    
    float fFadeSpeed = 1.0f / m_FadeTime;
    float fAlphaValue = 1.0f;

    while (fAlphaValue >= 0) 
    {
        for (int i = 0; i < m_rendererList.Length; i++)
        {
            Color newColor = m_rendererList[i].material.color;
            // Min lets a renderer that is already more transparent than the ramp keep its lower
            // alpha; for example, 0.3 stays until the ramp drops below it.
            newColor.a = Mathf.Min(newColor.a, fAlphaValue);
            newColor.a = Mathf.Clamp(newColor.a, 0.0f, 1.0f);
            m_rendererList[i].material.color = newColor;
        }

        fAlphaValue -= fFadeSpeed * Time.deltaTime;
        yield return null;   
    }

    for (int i = 0; i < m_rendererList.Length; i++)
    {
        m_rendererList[i].enabled = false;
    }
  }

}
