using UnityEngine;

/// <summary>
/// For quickly testing where you need to store some values temporarily so that
/// they survive a level load (i.e. can be carried around with the GameObject)
/// </summary>
[AddComponentMenu("Flockers/Helpers/Save game")]
public class SaveDataHelper : MonoBehaviour 
{
    public string	m_Key;
    public string 	m_StringValue;
    public int 		m_IntValue;
    public float	m_FloatValue;

    void Awake() 
	{
		// Only the key is restored; the value fields keep whatever values are serialised on the
		// component.
		m_Key = SaveData.GetString("LastKey", string.Empty);
    }
}
