// Stand-in for NGUI's UIRoot: the top of a UI, which gives how many of the UI's units make one
// screen pixel.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    // The screen's height in the UI's units; 0 keeps one unit to a pixel.
    public int manualHeight;

    // For the UI that the object is in; 1 for an object in no UI.
    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(go);
        if (root == null || root.manualHeight <= 0 || Screen.height <= 0)
            return 1f;
        return (float)root.manualHeight / Screen.height;
    }
}
