/*
 * A pending request that is driven through Update until IsComplete returns true.
 */
using UnityEngine;

public interface	IFacebookRequestHelper
{
	bool	IsComplete();	
	void 	Update();
}
