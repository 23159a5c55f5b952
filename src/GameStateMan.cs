using UnityEngine;

/// <summary>
/// Runs the child GameStateBase components in hierarchy order, moving to the next each frame the
/// current one reports complete.
/// </summary>
public class GameStateMan : MonoBehaviour
{
  // Game state types
  public enum GameStateTypesEnum
  {
    Undefined,
    LaunchingApp,
    CheckGoogleLVL,        // Do a license verification to check for street pass or not
    CheckObbPackage,       // Check if there is a local copy of the obb or not and download it if needed.
    Preload,
    ScreenFade,
    CreateMenuManager,
    Tutorial,
    CreateAbilityBar,
    IntroCamera,
    InGame,
    Results                // Game is over game is about to exit results page
  };

  // Game state stuff
  private GameStateBase[] m_GameStates;
  /// <summary>
  /// -1 means no state is running, both before the first Begin and after the last state ends.
  /// </summary>
  private int m_GameStateIndex = -1;

  // Singleton stuff
  private static GameStateMan m_instance = null;
  public static GameStateMan instance
  {
    get { return m_instance; }
  }

  // Called when this node is initialized
  void Awake()
  {
    // Singleton
    if (m_instance == null)
    {
      m_instance = this;
      // Inactive children are included, so disabled state objects still take part in the sequence.
      m_GameStates = GetComponentsInChildren<GameStateBase>(true);
    }
    else
      Destroy(this.gameObject);
  }

  // Called at first update
  void Start()
  {
    // Start the first state
    StartNextState();
  }

  // Called when this node is destroyed
  void OnDestroy()
  {
    // Remove singleton, unless it is the surviving manager's
    if (m_instance == this)
      m_instance = null;
  }

  // Called once per frame
  void Update()
  {
    // If we are in a game state, and it is complete, then go to the next state
    if (m_GameStateIndex >= 0 && m_GameStates[m_GameStateIndex].isComplete() == true)
    {
      StartNextState();
    }
  }

  // Called to start the next state
  void StartNextState()
  {
    // If we are already in a game state then call end on the current one
    if (m_GameStateIndex != -1)
      m_GameStates[m_GameStateIndex].End();

    // Move to the next game state
    m_GameStateIndex++;
    // Past the last state the index goes back to -1 and Update stops checking.
    if (m_GameStates.Length > m_GameStateIndex)
      m_GameStates[m_GameStateIndex].Begin();
    else
      m_GameStateIndex = -1;
  }

  // Public functions
  // Get the current game state
  public GameStateTypesEnum GetCurrentStateType()
  {
    if (m_GameStateIndex != -1 && m_GameStates[m_GameStateIndex] != null )
      return m_GameStates[m_GameStateIndex].GetStateType();

    return GameStateTypesEnum.Undefined;
  }

  // Get the game state base by type
  public GameStateBase GetStateOfType( GameStateTypesEnum type )
  {
    // Returns the first match only; null when no child has that type.
    for ( int i=0; i<m_GameStates.Length; i++ )
    {
      if (m_GameStates[i].GetStateType() == type)
        return m_GameStates[i];
    }
    return null;
  }
}
