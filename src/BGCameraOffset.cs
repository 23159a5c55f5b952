/*
 * Pans and scales the attached object from the keyboard, with depthValue setting how strongly it
 * reacts: the arrows pan it, W shrinks it, S grows it and R resets its scale. With the default
 * depthValue of 0, only R has any effect.
 */
using UnityEngine;
public class BGCameraOffset : MonoBehaviour 
{
	public float depthValue = 0f;

	void Update()
	{
		Bgoffset();
	}

	void Bgoffset()
	{
		if(Input.GetKey(KeyCode.RightArrow))
		{
    		// Multiplying by Time.deltaTime makes the pan speed depthValue units per second in the
    		// object's local axes, whatever the frame rate.
    		transform.Translate(Vector2.right*depthValue*Time.deltaTime);
		}
		if(Input.GetKey(KeyCode.LeftArrow))
		{
    		transform.Translate(-Vector2.right*depthValue*Time.deltaTime);
		}

		if(Input.GetKey(KeyCode.UpArrow))
		{
    		transform.Translate(Vector2.up*depthValue*Time.deltaTime);
		}
		if(Input.GetKey(KeyCode.DownArrow))
		{
    		transform.Translate(-Vector2.up*depthValue*Time.deltaTime);
		}
		if(Input.GetKey(KeyCode.W))
		{
    		// Unlike the pan, the scale step applies per frame rather than per second. With
    		// depthValue 2, each held frame takes 0.001 off the x and y scale.
    		transform.localScale += new Vector3(-0.001f*depthValue/2, -0.001f*depthValue/2, 0);        
		}
		if(Input.GetKey(KeyCode.S))
		{
    		transform.localScale += new Vector3(0.001f*depthValue/2, 0.001f*depthValue/2, 0);        
		}
		if(Input.GetKey(KeyCode.R))
		{
			transform.localScale = Vector3.one;  
		}
	}
}
