/*
 * Kills any object tagged "Sheep" that hits or enters this object, through its Sheep component,
 * passing this object's name.
 */
using UnityEngine;

public class KillerScript : MonoBehaviour {
	
	void OnCollisionEnter2D(Collision2D col){
		Kill(col.collider);
	}
	void OnTriggerEnter2D(Collider2D col){
		Kill(col);
	}

	void Kill(Collider2D col){
		if(col.gameObject.tag == "Sheep")
		{
			Sheep sheep = col.gameObject.GetComponent<Sheep>();
			sheep.Kill("Killer Object",true,name);
		}
	}


}
