/*
 * Start gives each UITweener on this object or its active children a random progress between 0 and
 * 1, so they don't move in step.
 */
using UnityEngine;

public class RandomTweenStart : MonoBehaviour {
    void Start() {
        UITweener[] tweeners = gameObject.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < tweeners.Length; ++i)
        {
            tweeners[i].tweenFactor = Random.Range(0,1f);
        }
    }
}
