// Stand-in for NGUI's NGUITools: the helpers that the game's scripts call.
using UnityEngine;

public static class NGUITools
{
    private static AudioSource s_Source;

    // A copy of the prefab under the parent, keeping the prefab's local placement, on the
    // parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }

    // The component on the object or the nearest of its parents.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
                return found;
        }
        return null;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
            go.SetActive(state);
    }

    // Plays the clip once on the UI's sound source (on the camera that listens): no sound is
    // heard here, the source only keeps its play state.
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch = 1f)
    {
        if (clip == null || volume <= 0.01f)
            return null;
        if (s_Source == null)
        {
            Camera cam = Camera.main ?? UICamera.currentCamera;
            if (cam == null)
                return null;
            s_Source = cam.GetComponent<AudioSource>() ?? cam.gameObject.AddComponent<AudioSource>();
        }
        s_Source.pitch = pitch;
        s_Source.PlayOneShot(clip, volume);
        return s_Source;
    }
}
