// Stand-in for NGUI's SpringPanel: springs a panel's object to a local position, closing the
// distance faster the higher the strength, on the clock without the time scale; it stops once
// there.
using System;
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    private Vector3 mTarget;
    private float mStrength;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
            sp = go.AddComponent<SpringPanel>();
        sp.mTarget = pos;
        sp.mStrength = strength;
        sp.enabled = true;
        return sp;
    }

    private void Update()
    {
        float t = 1f - (float)Math.Exp(-mStrength * RealTime.deltaTime);
        Vector3 pos = Vector3.Lerp(transform.localPosition, mTarget, t);
        if ((pos - mTarget).sqrMagnitude < 0.01f)
        {
            pos = mTarget;
            enabled = false;
        }
        transform.localPosition = pos;
    }
}
