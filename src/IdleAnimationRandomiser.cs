/*
 * Starts the legacy Idle animation at a random time within its length.
 */
using UnityEngine;

public class IdleAnimationRandomiser : MonoBehaviour
{
	
	void Start () 
	{
        if( animation != null && animation["Idle"] != null )
        {
            animation["Idle"].time = Random.Range(0.0f, animation["Idle"].length);
        }
	}
	
	
}
