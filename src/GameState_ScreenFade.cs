using UnityEngine;

/// <summary>
/// Game state that fades in from a sheep fader mesh after a short delay while the menus and ability
/// bar load.
/// </summary>
[AddComponentMenu("Flockers/Game State/Screen Fade")]
public class GameState_ScreenFade : GameStateBase
{
  // What prefabs to preload?
  public string[] m_PreloadPrefabs;

  // Sheep fader mesh
  GameObject m_SheepFaderMesh;
  Animation m_SheepFaderAnimation = null;

  // State
  private enum State  { PreFadeDelay, Fading, Finished };
  private State m_State = State.PreFadeDelay;
  private float m_Timer;

  void Start()
  {
    // Load sheep fader prefab
    m_SheepFaderMesh = Instantiate(Resources.Load("SheepFader/SheepFader", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
    if (m_SheepFaderMesh != null)
    {
      m_SheepFaderMesh.transform.parent = gameObject.transform;
      // Ready the sheep faders
      m_SheepFaderMesh.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
      // Scale sheep fader to be bigger than glass
      m_SheepFaderMesh.transform.localScale = new Vector3(0.0013f, 0.0013f, 0.0013f) * Camera.main.orthographicSize;
      // Set sorting layer and order to be above wall
      Renderer[] renderers = m_SheepFaderMesh.GetComponentsInChildren<Renderer>();
      foreach (Renderer renderer in renderers)
      {
        renderer.sortingLayerName = "Foreground";
        renderer.sortingOrder = 100;
      }
      // Get sheep fader animation
      m_SheepFaderAnimation = m_SheepFaderMesh.GetComponentInChildren<Animation>();
      // Fade out the sheep fader now
      if (m_SheepFaderAnimation != null )
      {        
        // Sampling the start of "Out" with the clip then disabled holds the screen covered until
        // the fade starts.
        m_SheepFaderAnimation["Out"].normalizedTime = 0.0f;
        m_SheepFaderAnimation["Out"].weight = 1.0f;
        m_SheepFaderAnimation["Out"].enabled = true;
        m_SheepFaderAnimation.Sample();
        m_SheepFaderAnimation["Out"].enabled = false;
      }
    }

    // Set state
    m_State = State.PreFadeDelay;
    // A 0.25 second hold before fading starts.
    m_Timer = Time.time + 0.25f;

    // setup submenus now instead of waiting for the fade to complete
    MenuScene.inGameMenus = true;
    // Null means the in-game menu system opens with no starting menu.
    MenuScene.startingMenus = null;
    
    // Loading here rather than after the fade lets the scenes load behind the cover.
    Application.LoadLevelAdditive("ScreenManager");
    Application.LoadLevelAdditive("AbilityBar");
    
    PreloadPrefabs();
  }

  void Update()
  {
    if (m_SheepFaderMesh != null)
    {   // Make sure mesh is in center of screen always
      // Kept centred each frame since the camera can move while the fader shows.
      m_SheepFaderMesh.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
    }

    switch (m_State)
    {
      case State.PreFadeDelay:
		
        if (Time.time >= m_Timer)
        {
          if (m_SheepFaderAnimation != null)
          {   // Start fading
            m_SheepFaderAnimation.Play("Out");
          }
          m_State = State.Fading;
        }

        break;
      case State.Fading:
        {
          // With no animation found the fade is skipped and the state finishes at once.
          if (m_SheepFaderAnimation == null || m_SheepFaderAnimation.isPlaying == false)
          {
            m_State = State.Finished;
          }
        }
        break;
    }
  }


  override public GameStateMan.GameStateTypesEnum GetStateType() { return GameStateMan.GameStateTypesEnum.ScreenFade; }

  override public void Begin()
  {
    base.Begin();
  }

  // Is this state complete
  public override bool isComplete()
  {
    return (m_State == State.Finished);
  }

  public override void End()
  {
    base.End();

    // Turn off sheep fader so rest of game has access to main cameras items
    if (m_SheepFaderMesh != null)
      m_SheepFaderMesh.SetActive(false);
  }

  // Function that causes the preloads to be put into memory.
  private void PreloadPrefabs()
  {
    // Load the prefabs to memory
    if (m_PreloadPrefabs != null)
    {
      for (int i = 0; i < m_PreloadPrefabs.Length; i++)
      {
        Resources.Load<GameObject>(m_PreloadPrefabs[i]);
      }
    }
  }
}
