/*
 * Base for tutorials that report whether they are running and whether abilities may be selected
 * yet.
 */
using UnityEngine;

public abstract class InteractiveTutorial : MonoBehaviour 
{ 
	public	abstract bool	IsActive();
	public	abstract bool	CanAbilityBeSelected();
}
