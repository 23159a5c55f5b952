using UnityEngine;

public class TestPosition : MonoBehaviour
{
	public Vector3 m_Pos = new Vector3();
	
	public Vector3 m_LocalPos = new Vector3();

	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{	
		m_Pos = gameObject.transform.position;
		
		m_LocalPos = gameObject.transform.localPosition;
	}
}
