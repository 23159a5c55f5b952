/*
 * Implemented by objects that take a damage amount and direction vector.
 */
using UnityEngine;

public interface IBlastable
{
	void Blast(float fDamage, Vector3 vDirection);
}
