/*
 * Exposes a position, a radius and a damage value as read-only properties.
 */
using UnityEngine;

public interface IDamage
{
	Vector3 ExpLocation{ get; }
	float ExpRadius{ get; }
	float ExpDamage{ get; }
}
