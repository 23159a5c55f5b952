/*
 * Keeps an ID set through SetMyID, with -1 meaning none. On destruction it asks an existing
 * MenuScene to remove that reference.
 */
using UnityEngine;

[AddComponentMenu("Flockers/Frontend/Setup/I Am A Popup")]
public class IAmAPopUP : MonoBehaviour
{

    private int m_MyID = -1;

    public void SetMyID(int iID)
    {
        m_MyID = iID;
    }

    void OnDestroy()
    {
        if(m_MyID != -1)
        {
            if(MenuScene.Exists())
            {
                MenuScene.Instance.RemoveRefID(m_MyID);
            }
        }
    }
}
