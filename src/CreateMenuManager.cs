using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game state that loads the menu scene for either the level or the frontend, unless a menu scene
/// already exists.
/// </summary>
[AddComponentMenu("Flockers/Game State/Create Menu Manager")]
public class CreateMenuManager : GameStateBase
{

  // Set to true for this to be an ingame menu system
  [Header("Type of screen")]
  [Tooltip("Set to true if you are entering a level and false if you are entering the frontend")]
  public bool inGameMenus = false;

    // List of starting menus
  [Header("Starting Menu options")]
  [Tooltip("What menus to start on with iOS, leave empty if no starting menu. If the last menu in the list will be the active one")]
  public string[] iOS_StartingMenus;

  [Tooltip("What menus to start on with ANDROID, leave empty if no starting menu. If the last menu in the list will be the active one")]
  public string[] ANDROID_StartingMenus;

  [Tooltip("Set to true if you want the menu system added to the currently loaded scenes, use false if you want it to replace them")]
  public bool loadLevelAdditive = true;

  /// <summary>
  /// Static so it survives scene reloads; only the very first frontend replace-load goes through
  /// the async path.
  /// </summary>
  static private bool m_FirstTimeLoad = true;

  // Get the state type
  override public GameStateMan.GameStateTypesEnum GetStateType() { return GameStateMan.GameStateTypesEnum.CreateMenuManager; }

  // Called when this state begins
  override public void Begin()
  {
    base.Begin();

    // If we have a menu scene then we are already loading or done
    if (MenuScene.Instance == null)
    {
      MenuScene.inGameMenus = inGameMenus;
      // The Android list is used on every platform; the iOS list is never read here.
      MenuScene.startingMenus = ANDROID_StartingMenus;

      Log.DebugOut("Createing Menu scene");
      if ( inGameMenus )
      {
        if (loadLevelAdditive)
          Application.LoadLevelAdditive("ScreenManager");
        else
          Application.LoadLevel("ScreenManager");
      }
      else
      {
        if ( loadLevelAdditive )
          Application.LoadLevelAdditive("ScreenManagerFrontend");
        else
        {
          if (m_FirstTimeLoad)
          {
            StartCoroutine(LoadMenuAsync("ScreenManagerFrontend"));
            m_FirstTimeLoad = false;
          }
          else
          {
            Application.LoadLevel("ScreenManagerFrontend");
          }            
        }
      }
    }
  }

  // Async load of the menu to allow for GC to run
  IEnumerator LoadMenuAsync(string menuName)
  {
    // Activation is held back so a garbage collection can run before the new scene is switched in.
    AsyncOperation asyncOp = Application.LoadLevelAsync(menuName);
    asyncOp.allowSceneActivation = false;
    // Yielding one frame lets the load start before collecting.
    yield return new WaitForSeconds(0.0f);
    System.GC.Collect();

    asyncOp.allowSceneActivation = true;
  }

  // Is this state complete
  public override bool isComplete()
  {
    // This state is complete when we have finished loading the scene
    if (Application.isLoadingLevel)
    {
      // Stays incomplete while any level load is running, including ones started by other states.
      return false;
    }

    return true;
  }
  public override void End()
  {
    base.End();
  }
}
