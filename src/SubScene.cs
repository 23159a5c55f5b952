using UnityEngine;
using System.Security.Cryptography;

// Stick script in SubSceneParent
[ExecuteInEditMode]
public class SubScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnGUI()
	{
		float xscale = 50f;
		float yscale = 50f;
		// Leaves a 50-unit margin on each side, e.g. 1080 wide gives 980.
		float width = Screen.width - xscale * 2;
		float height = 100f;
		float yspacing = 25f;

		
		GUI.Label( new Rect( xscale, yscale, width, height ), "GCM can be received even when Application.LoadLevel is called" );
		// The Back button starts at y 75, 25 below the label.
		yscale += yspacing;
		
		if( GUI.Button(new Rect( xscale, yscale, width, height ), "Back" ) )
		{
			Application.LoadLevel( "MainScene" );
		}
	}
}
