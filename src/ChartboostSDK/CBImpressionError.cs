/*
 * Reasons an ad impression failed; ImpressionAlreadyVisible is pinned to 8, and the members after
 * it continue from 8.
 */
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError
	{
		Internal,
		InternetUnavailable,
		TooManyConnections,
		WrongOrientation,
		FirstSessionInterstitialsDisabled,
		NetworkFailure,
		NoAdFound,
		ImpressionAlreadyVisible = 8,
		NoHostActivity,
		UserCancellation
	}
}
