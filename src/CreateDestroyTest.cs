/*
 * Debug component that logs its game object's name when it awakens and when it is destroyed.
 */
using UnityEngine;

[AddComponentMenu("Flockers/Debug/Track Create and Destroy")]
public class CreateDestroyTest : MonoBehaviour
{
	void Start ()
	{
		
	}
	
	void Awake()
	{
		Log.DebugOut("Awakened - " + gameObject.name);
	}
	
	void OnDestroy()
	{
		Log.DebugOut("Destroyed - " + gameObject.name);
	}
}
