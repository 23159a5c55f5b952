/*
 * Ability kinds; kTotalAbilities equals the number of members before it, None included.
 */
namespace AbilityEnums
{
	public enum AbilityType
	{
		None				= 0,
		Release,
		Jumper,
		SuperSheep,
		Exploder,
		Timer,
		OneStep,
		ThreeStepBackward,
		ThreeStepForward,
		TwoVerticle,
		kTotalAbilities
	};
}
