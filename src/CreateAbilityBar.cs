using UnityEngine;

/// <summary>
/// Game state that loads the ability bar scene if needed, shows it with the pause, help and score
/// UI, then adds the chosen starting abilities one per timeBetweenAbilities.
/// </summary>
[AddComponentMenu("Flockers/Game State/Create Ability Bar")]
public class CreateAbilityBar : GameStateBase
{
  // What abilites do we start with?
  [Header("What abilities do we start with")]
  public bool Release = false;
  public bool Jumper = false;
  public bool SuperSheep = false;
  public bool Exploder = false;
  public bool OneStep = false;
  public bool TwoVerticle = false;
  public bool BackwardThreeStep = false;
  public bool ForwardThreeStep = false;

  // This is to allow this game state to wait until the 
  [Header("Game state options")]
  [Tooltip("This will cause the game state to pause until this has finished being animated in")]
  public bool waitUntilFinished = false;

  [Header("Appearance")]
  [Tooltip("What delay between each ability appearing")]
  public float timeBetweenAbilities = 0.25f;
  private uint currentAbilityToAddIndex = 0;
  /// <summary>
  /// Eight flags can be set, so at most eight entries plus the None terminator are written; the
  /// extra slots stay unused.
  /// </summary>
  private AbilityEnums.AbilityType[] abilitiesToAdd = new AbilityEnums.AbilityType[11];
  private float timeToNextAbility = 0;

  // Flag for is added
  private bool abilityBarCreated = false;


  override public GameStateMan.GameStateTypesEnum GetStateType() { return GameStateMan.GameStateTypesEnum.CreateAbilityBar; }

  override public void Begin()
  {
    base.Begin();

    // If we dont have an ability bar then Create it
    if (AbilityBar.Instance == null)
    {
      Log.DebugOut("Loading AbilityBar");
      Application.LoadLevelAdditive("AbilityBar");
    }
  }

  // Update is called once per frame
  void Update()
  {
    // If we havnt created the ability bar
    if (!abilityBarCreated)
    {
      if (AbilityBar.Instance != null)
      {
        Log.DebugOut("Show AbilityBar");
        abilityBarCreated = true;

        // Show the ability bar
        AbilityBar.Instance.ShowAbilityBar();

        // Add abilities
        if (Release)
          abilitiesToAdd[currentAbilityToAddIndex++] = AbilityEnums.AbilityType.Release;

        // Abilities are queued in this fixed order, not the order the flags are declared, so the
        // bar fills in this order.
        if (ForwardThreeStep)
          abilitiesToAdd[currentAbilityToAddIndex++] = AbilityEnums.AbilityType.ThreeStepForward;

        if (Jumper)
          abilitiesToAdd[currentAbilityToAddIndex++] = AbilityEnums.AbilityType.Jumper;

        if (BackwardThreeStep)
          abilitiesToAdd[currentAbilityToAddIndex++] = AbilityEnums.AbilityType.ThreeStepBackward;

        if (SuperSheep)
          abilitiesToAdd[currentAbilityToAddIndex++] = AbilityEnums.AbilityType.SuperSheep;

        if (TwoVerticle)
          abilitiesToAdd[currentAbilityToAddIndex++] = AbilityEnums.AbilityType.TwoVerticle;

        if (Exploder)
          abilitiesToAdd[currentAbilityToAddIndex++] = AbilityEnums.AbilityType.Exploder;

        if (OneStep)
          abilitiesToAdd[currentAbilityToAddIndex++] = AbilityEnums.AbilityType.OneStep;

        // Mark the end of the list
        abilitiesToAdd[currentAbilityToAddIndex] = AbilityEnums.AbilityType.None;
        // Reset so the same index now walks the queued list from the start, stopping at the None
        // marker.
        currentAbilityToAddIndex = 0;

        // Enable pause button
        if ( PauseButtonHandler.Instance != null )
          PauseButtonHandler.Instance.Show();

        // Enable help button
        if (HelpButton.instance != null)
          HelpButton.instance.Show();

        // Enable score
        if ( AbilityGradientBar.Instance != null)
          AbilityGradientBar.Instance.Show();
      }
    }
    else if ( abilitiesToAdd[currentAbilityToAddIndex] == AbilityEnums.AbilityType.None )
    {
      End();
    }
    else
    {
      // The timer can drop below zero on a long frame, so several abilities may be added in one
      // frame to catch up; with 0.25 and a 0.6 second frame, three are added.
      while (abilitiesToAdd[currentAbilityToAddIndex] != AbilityEnums.AbilityType.None && timeToNextAbility<Time.deltaTime)
      {
        Log.DebugOut("Add Ability " + abilitiesToAdd[currentAbilityToAddIndex].ToString());
        AbilityBar.Instance.AddAbility(abilitiesToAdd[currentAbilityToAddIndex++]);
        timeToNextAbility += timeBetweenAbilities;
      }

      // Carrying the remainder over keeps the spacing steady instead of resetting it each frame.
      timeToNextAbility -= Time.deltaTime;
    }


  }

  public override bool isComplete()
  {
    // If we are being added?
    if (!abilityBarCreated)
    {
      return false;
    }

    // See if we have hit the last ability or not
    if (abilitiesToAdd[currentAbilityToAddIndex] == AbilityEnums.AbilityType.None)
    {
      // Forcing this true makes End call base.End once all abilities are in, even when the
      // inspector left it false.
      waitUntilFinished = true;
      return true;
    }

    // If we dont need to wait until all the buttons have appeared or we are done then return true
    if (waitUntilFinished == false)
    {
      // When not waiting, the state reports complete right after the bar appears and the remaining
      // abilities keep being added by Update.
      return true;
    }

    return false;
  }

  /// <summary>
  /// base.End only runs when waiting was asked for or the list has run out; otherwise this
  /// component keeps updating after the manager has moved on.
  /// </summary>
  public override void End()
  {
    if (waitUntilFinished == true)
      base.End();
  }
}
