// Stand-in for NGUI's UILocalize: sets the label on its object to the text of its key in the
// current language, from its first frame (so a key changed before then is the one shown), each
// time it is enabled again, and when the language changes.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
    public string key;

    private bool mStarted;

    private void Start()
    {
        mStarted = true;
        OnLocalize();
    }

    private void OnEnable()
    {
        if (mStarted)
            OnLocalize();
    }

    internal void OnLocalize()
    {
        UILabel label = GetComponent<UILabel>();
        if (mStarted && label != null && !string.IsNullOrEmpty(key))
            label.text = Localization.Get(key);
    }
}
