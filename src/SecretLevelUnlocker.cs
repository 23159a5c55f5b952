using UnityEngine;

/// <summary>
/// Level component that provides a simple mechanism for unlocking a secret
/// level that can applicable completed latter.
/// </summary>
public class SecretLevelUnlocker : MonoBehaviour {

	/// <summary>
	/// The number of the secret level.
	/// 
	/// <para>Start at zero and work upwards.</para>
	/// </summary>
	[Header("Unlocker")]
	[Tooltip("The number of the secret level to be unlocked.(start at zero)")]
	public int m_SecretLevel;

	/// <summary>
	/// Sound effect for when a collectible is picked up.
	/// </summary>
	[Tooltip("AudioClip for the pick up sound.")]
	[Header("Audio")]
	public AudioClip m_SoundEffect;

	/// <summary>
	/// Only colliders tagged "Sheep" count. PlayClipAtPoint creates its own temporary audio source
	/// at the world origin, so the sound keeps playing after this object is deactivated.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collider) {
		// Picked up by the player?
		if(collider.CompareTag("Sheep")) {
			// Play sound effect (if defined).
			if(m_SoundEffect != null) AudioSource.PlayClipAtPoint(m_SoundEffect, Vector3.zero);

			// Deactivating afterwards stops any further trigger from unlocking the level again.
			UnlockSecretLevel();

			// is now deactivated
			gameObject.SetActive(false);
		}
	}


	void UnlockSecretLevel (){
		PlayerProgressMan.Instance.SetSecretUnlocked (m_SecretLevel);
	}
}
