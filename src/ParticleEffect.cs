using UnityEngine;

/// <summary>
/// Values index an inspector list, so the order must match it; NumEffects is the count.
/// </summary>
public enum	ParticleEffect
{
	// Declare in the same order as in Inspector so that order matches
	SheepDeath				= 0,
	SheepExplode,
	SheepDustKickUp,
	ExplosionLarge,
	SheepBloodyDeath,
	SheepBloodyExplode,

    NumEffects
};
