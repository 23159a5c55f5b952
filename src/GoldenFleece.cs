using UnityEngine;

/// <summary>
/// Pickup a sheep can collect once per placement; it hides its mesh, plays effects, reports
/// achievement progress, then deactivates when the effects end.
/// </summary>
public class GoldenFleece : MonoBehaviour {

	public AudioClip m_SoundEffect;                       // Sound effect for picking up


  public enum State
  {
    Uncollected,
    Collected
  }

  /// Reference to the actual spawner mesh.
  [Header("Spawner Mesh")]
  [Tooltip("Reference to the actual spawner mesh.")]
  [Space(5)]
  public GameObject m_Mesh;

	public ParticleSystem m_PickupParticle;

	// Get the current state of this golden fleece
	public State CollectedState { get; private set; }	

	// Use this for initialization
	void Start () {

		if(m_Mesh) {
			SetSortingLayer.SetLayer(m_Mesh, "Pickups");
		}
		CollectedState = State.Uncollected;

    if (GetComponent<AudioSource>() != null)
      GetComponent<AudioSource>().clip = m_SoundEffect;
  }

	
	// Update is called once per frame
	void Update () {
    if (!IsPlayingAnimation())
      PlayAnimation("Take 001");

    if ( CollectedState == State.Collected )
    {
      // Deactive after all effects have finished
      if (m_PickupParticle != null && GetComponent<AudioSource>() != null && !m_PickupParticle.isPlaying && !GetComponent<AudioSource>().isPlaying )
      {
        this.gameObject.SetActive( false );
      }
    }

  }
  
  
	/// <summary>
	/// On trigger enter 2D.
	/// </summary>
	/// <param name="sheepCollider">Sheep collider.</param>
	void OnTriggerEnter2D (Collider2D sheepCollider)
	{
		if (sheepCollider.CompareTag ("Sheep")) {
      if (GetComponent<AudioSource>() != null)
        GetComponent<AudioSource>().Play();

			if(m_PickupParticle != null) {
				m_PickupParticle.Play();
			}
			ReportGoldenFleeceCollected();
      CollectedState = State.Collected;
      // Disable reuse of golden fleece by its trigger no longer firing
      if (GetComponent<Collider2D>() != null)
        GetComponent<Collider2D>().enabled = false;

      // Hide Mesh immediately
      if (m_Mesh != null)
        m_Mesh.SetActive(false);     
    }
	}

  void ReportGoldenFleeceCollected()
  {
    if (PlayerProgressMan.Instance != null)
    {
      // -1 means no current level is saved, and nothing is reported.
      int levelIndex = SaveData.GetInt("CurrentLevel", -1);
      if (levelIndex >= 0)
      {
        PlayerProgressMan.LevelData levelData = PlayerProgressMan.Instance.GetLevelData(levelIndex);
        // Only a fleece not yet recorded for this level counts, so replays do not raise the total.
        if (!levelData.HasGoldenFleeceBeenCollected())
        {
          // Report the number of golden fleeces collected to the achievements system
          int numGoldenFleece = PlayerProgressMan.Instance.GetTotalGoldenFleeceCollected();
          // One is added because this pickup is not yet in the saved total.
          AchievementsMan.Instance.ReportTotalGoldenFleeceCollected(numGoldenFleece + 1);
        }
      }
    }
  }

  void PlayAnimation(string name)
  {
    if (m_Mesh != null)
    {
      m_Mesh.GetComponent<Animation>().Stop();
      m_Mesh.GetComponent<Animation>().Play(name);
    }
  }
  bool IsPlayingAnimation()
  {
    if (m_Mesh != null)
      return m_Mesh.GetComponent<Animation>().isPlaying;

    return false;
  }
}
