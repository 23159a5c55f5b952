/*
 * Drives one placeable formation through a small state machine and, when marked as a cursor,
 * previews whether it can be placed. Spawn resets per-life data and enters Falling. During the
 * physics step, OnCollisionStay2D sets the SomethingBelow flag and records ObjectBelow; the next
 * FixedUpdate reads the flags, moving Falling to Landed, then clears them. PinToPosition enters
 * Pinned, where each physics step holds the stored position. For cursors, SetIsCursor must run
 * first to collect child rays and sensors, which Update then uses to judge and colour the preview.
 */
using System;
using UnityEngine;

public class Formation : MonoBehaviour 
{
  /// <summary>
  /// Sprites swapped onto every child SpriteRenderer to show a valid or invalid spot; either may be
  /// null, in which case that swap is skipped.
  /// </summary>
  public Sprite m_ValidPositionSprite;
  public Sprite m_InvalidPositionSprite;

  public Color m_ValidRayColour = new Color(1.0f, 0.9f, 0.01f);
  public Color m_InvalidRayColour = new Color(1.0f, 0.15f, 0.11f);

  private bool m_IsCursor;
  private FormationRay[] m_CursorRays;
  private BoxCollider2D[] m_CursorSensors;

  /// <summary>
  /// Nearest hit from the last cursor raycast pass, with its surface normal; Update clears the
  /// object at the start of each pass and Spawn clears both.
  /// </summary>
  private GameObject m_CursorRayClosetObject = null;
  private Vector2 m_CursorRayClosetNormal = Vector2.zero;

  private State m_State;
  private Vector3 m_PinnedPosition = Vector3.zero;

  [Flags]
  private enum CollisionFlags
  {
    None              = 0,
    SomethingBelow    = 1,
  };
  private CollisionFlags m_CollisionFlags;
  
  [Flags]
  private enum TriggerFlags
  {
    None              = 0,
    Something         = 1,
  };
  private TriggerFlags m_TriggerFlags;

  public enum State
  {
    Invalid = 0,
    Falling,
    Landed,
    Pinned
  };
    
  public FormationType Type { get; set; }
  public int FormationIndex { get; set; }
  public int InstanceIndex { get; set; }
  public int SingleIndex { get; set; }
  public bool IsTemplate { get; set; }
  public bool IsCursorPositionValid { get; private set; }
  /// <summary>
  /// Maps straight onto the GameObject's own active flag, so setting it false deactivates the
  /// object and stops its Update and FixedUpdate.
  /// </summary>
  public bool IsInPlay 
  {
    get 
    { 
      return(gameObject.activeSelf);
    }

    private set
    {
      gameObject.SetActive(value);
    }
  }

  public GameObject ObjectBelow { get; private set; }
  public Vector2 ObjectBelowOffset { get; private set; }
  /// <summary>
  /// False after FixObjectBelow, which stops OnCollisionStay2D from replacing ObjectBelow; Spawn
  /// sets it back to true.
  /// </summary>
  private bool m_CanOverrideObjectBelow = true;

  private SpriteRenderer[] m_SpriteRenderers;

  private void Awake()
  {
  }

  private void Start()
  {
    // Filled here, so SetFormationWithinReleaseMarquee changes nothing and IsWithinMarqueeArea
    // returns false before Start has run.
    m_SpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
  }

  private void Update()
  {
    // Always true, so the bounds test below reduces to IsInBounds().
    bool bDrawOnTop = true;

    if (m_IsCursor)
    {
      if (m_CursorRays != null)
      {
        m_CursorRayClosetObject = null;
        // Every ray is cast and the shortest reported distance wins; if no ray reports less than
        // float.MaxValue, the closest object stays null.
        float fClosetDist = float.MaxValue;
        float fHitDistance = 0;

        //
        // get closet and update cursors
        //
        foreach (FormationRay cursorRay in m_CursorRays)
        {
          if (cursorRay != null)
          {
            RaycastHit2D hit = cursorRay.PerformRayCast(out fHitDistance);
            if (fHitDistance < fClosetDist)
            {
              fClosetDist = fHitDistance; 
              if (hit.collider != null)
              {
                m_CursorRayClosetObject = hit.collider.gameObject;
                m_CursorRayClosetNormal = hit.normal;
              }
            }
          }
        }

        foreach (FormationRay cursorRay in m_CursorRays)
        {
          if (cursorRay != null)
          {
            // All rays are drawn to the same length, the nearest distance, so the preview lines
            // end together.
            cursorRay.SetRenderLength(fClosetDist);
          }
        }
      }

      if (m_State == State.Pinned)
      {
        bool bOverlapsExistingFormations = false;
        // Any sensor overlapping a collider on the allowed layers makes the spot invalid; null
        // slots, left by children without a trigger, are skipped.
        foreach (BoxCollider2D sensor in m_CursorSensors)
        {
          if (sensor)
          {
            // Every layer but Ignore Raycast (layer 2) and Sheep, so sheep never
            // block a placement.
            int iSheepMask = 1 << LayerMask.NameToLayer("Sheep");
            Collider2D obj = Physics2D.OverlapArea(sensor.bounds.center - sensor.bounds.extents, sensor.bounds.center + sensor.bounds.extents, Physics2D.DefaultRaycastLayers & ~iSheepMask);
            if (obj != null)
            {
              bOverlapsExistingFormations = true;
              break;
            }
          }
        }

        IsCursorPositionValid = !bOverlapsExistingFormations && (IsInBounds() == bDrawOnTop);
        // The object-below check runs only when something was hit and the earlier checks passed.
        if (IsCursorPositionValid && m_CursorRayClosetObject)
        {
          IsCursorPositionValid = ValidateObjectBelow(m_CursorRayClosetObject, m_CursorRayClosetNormal);
        }

        bool bGoodToGo = FormationMan.Instance.IsGameFormationAvailable(Type);

        foreach (SpriteRenderer sr in m_SpriteRenderers)
        {
          // Shows the valid look only if the spot is valid and
          // FormationMan.IsGameFormationAvailable returns true for this Type.
          if (IsCursorPositionValid && bGoodToGo)
          {
            if (m_ValidPositionSprite != null
                && sr.sprite != m_ValidPositionSprite)
            {
              sr.sprite = m_ValidPositionSprite;
            }
          }
          else
          {
            if (m_InvalidPositionSprite != null
                && sr.sprite != m_InvalidPositionSprite)
            {
              sr.sprite = m_InvalidPositionSprite;
            }
          }
        }

        if (m_CursorRays != null)
        {
          foreach (FormationRay cursorRay in m_CursorRays)
          {
            if (cursorRay != null)
            {
              if (IsCursorPositionValid && bGoodToGo)
              {
                cursorRay.SetRenderColour(m_ValidRayColour);
              }
              else
              {
                cursorRay.SetRenderColour(m_InvalidRayColour);
              }
            }
          }
        }
      }
    }
  }

  private void FixedUpdate()
  {
    // Before Spawn or PinToPosition the state is Invalid, the enum's zero value, so this logs an
    // error every physics step.
    switch (m_State)
    {
      case State.Falling:
        FixedUpdateState_Falling();
        break;

      case State.Landed:
        FixedUpdateState_Landed();
        break;

      case State.Pinned:
        FixedUpdateState_Pinned();
        break;

      case State.Invalid:
        Log.ErrorOut("Formation::FixedUpdate - Unknown state");
        break;
    }

    // Cleared after the state handler, so the bits describe only the collision callbacks since the
    // previous physics step; when contact ends, SomethingBelow stops being reported.
    m_CollisionFlags = CollisionFlags.None;
    m_TriggerFlags = TriggerFlags.None;
  }

  private void OnCollisionStay2D(Collision2D collisionInfo)
  {
    // Floor and WallFloor always count as support; a halted Sheep or another Formation counts only
    // when it is more below than beside this one.
    bool bSetObjectBelow = false;
    if (collisionInfo.gameObject.CompareTag("Floor") || collisionInfo.gameObject.CompareTag("WallFloor"))
    {
      SetCollisionFlag(CollisionFlags.SomethingBelow);
      bSetObjectBelow = true;
    }

    if (collisionInfo.gameObject.CompareTag("Sheep"))
    {
      Sheep sheep = collisionInfo.gameObject.GetComponent<Sheep>();
      if (sheep != null && sheep.GetState() == Sheep.State.Halted)
      {
        float xDiff = System.Math.Abs(transform.position.x - sheep.transform.position.x);
        float yDiff = System.Math.Abs(transform.position.y - sheep.transform.position.y);
        // Below means the vertical gap is at least the horizontal one and the other object is
        // lower: an offset of (1, -3) counts, while one at (3, -1) is treated as beside.
        if (xDiff <= yDiff)
        {
          if (sheep.transform.position.y < transform.position.y)
          {
            SetCollisionFlag(CollisionFlags.SomethingBelow);
            bSetObjectBelow = true;
          }
        }
      }
    }

    if (collisionInfo.gameObject.CompareTag("Formation"))
    {
      float xDiff = System.Math.Abs(transform.position.x - collisionInfo.transform.position.x);
      float yDiff = System.Math.Abs(transform.position.y - collisionInfo.transform.position.y);
      if (xDiff <= yDiff)
      {
        if (collisionInfo.transform.position.y < transform.position.y)
        {
          SetCollisionFlag(CollisionFlags.SomethingBelow);
          bSetObjectBelow = true;
        }
      }
    }

    if (bSetObjectBelow && m_CanOverrideObjectBelow)
    {
      // Uses the first contact's normal for the check; with no contacts nothing is recorded.
      if (collisionInfo.contacts.Length > 0)
      {
        if (ValidateObjectBelow(collisionInfo.gameObject, collisionInfo.contacts[0].normal))
        {
          ObjectBelow = collisionInfo.gameObject;
          if (ObjectBelow.rigidbody2D)
          {
            // GetPoint turns this formation's world position into the supporting body's local
            // space; without a Rigidbody2D the raw world position is stored instead.
            ObjectBelowOffset = ObjectBelow.rigidbody2D.GetPoint(transform.position);
          }
          else
          {
            ObjectBelowOffset = transform.position;
          }
        }
        else
        {
          //
          // object below is invalid, so formation is invalid
          //
          FormationMan.Instance.RemoveGameFormation(this);
        }
      }
    }
  }

  public State GetState()
  {
    return (m_State);
  }

  public Vector3 GetPosition()
  {
    return transform.position;
  }

  public void PinToPosition(Vector3 position)
  {
    // The position is kept so FixedUpdateState_Pinned can reapply it every physics step.
    m_PinnedPosition = position;
    transform.position = m_PinnedPosition;
    if (rigidbody2D)
    {
      rigidbody2D.velocity = Vector2.zero;
    }

    SetState(State.Pinned);
  }

  /// <summary>
  /// Must run before cursor use: slot i of both arrays belongs to child i, and a child with no
  /// FormationRay or no trigger leaves a null slot.
  /// </summary>
  public void SetIsCursor()
  {
    m_IsCursor = true;

    int iNumberOfChildren = transform.childCount;
    m_CursorRays = new FormationRay[iNumberOfChildren];
    m_CursorSensors = new BoxCollider2D[iNumberOfChildren];
    for (int i = 0; i < iNumberOfChildren; ++i)
    {
      Transform child = transform.GetChild(i);
      if (child)
      {
        LineRenderer renderer = child.GetComponent<LineRenderer>();
        if (renderer)
        {
          renderer.enabled = true;
        }

        m_CursorRays[i] = child.GetComponent<FormationRay>();
        if (m_CursorRays[i])
        {
          m_CursorRays[i].enabled = true;
        }

        // Includes inactive descendants; if several triggers exist, the last one found fills the
        // slot, and every non-trigger collider is disabled so it no longer takes part in physics.
        BoxCollider2D[] boxColliders = child.GetComponentsInChildren<BoxCollider2D>(true);
        foreach (BoxCollider2D sensor in boxColliders)
        {
          if (sensor.isTrigger)
          {
            m_CursorSensors[i] = sensor;
          }
          else
          {
            sensor.enabled = false;
          }
        }
      }
    }
  }

  public void FixObjectBelow(GameObject gameObject)
  {
    ObjectBelow = gameObject;
    m_CanOverrideObjectBelow = false;
  }

  /// <summary>
  /// Resets collision state, support data and cursor visuals, so repeated Spawn calls start from
  /// the same point.
  /// </summary>
  public void Spawn(Vector3 position, bool flipped)
  {
    IsInPlay = true;
    IsCursorPositionValid = true;
    m_CursorRayClosetObject = null;
    m_CursorRayClosetNormal = Vector2.zero;

    transform.position = position;
    // The sign comes only from flipped: a current x scale of -2 with flipped false becomes 2.
    float x = Mathf.Abs(transform.localScale.x);
    transform.localScale = new Vector3(flipped ? -x : x, transform.localScale.y, transform.localScale.z);

    m_CollisionFlags = CollisionFlags.None;
    m_TriggerFlags = TriggerFlags.None;
    ObjectBelow = null;
    ObjectBelowOffset = Vector2.zero;
    m_CanOverrideObjectBelow = true;

    if (m_IsCursor)
    {
      SpriteRenderer[] aSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
      if (aSpriteRenderers != null
          && m_ValidPositionSprite != null)
      {
        foreach (SpriteRenderer sr in aSpriteRenderers)
        {
          sr.sprite = m_ValidPositionSprite;
        }
      }

      if (m_CursorRays != null)
      {
        foreach (FormationRay cursorRay in m_CursorRays)
        {
          if (cursorRay)
          {
            cursorRay.SetRenderColour(m_ValidRayColour);
            cursorRay.SetRenderLength(0);
          }
        }
      }
    }

    // If already Falling, SetState returns early and EnterState_Falling does not run again.
    SetState(State.Falling);
  }

  public void RemoveFromPlay()
  {
    IsInPlay = false;
  }

  public void Flip()
  {
    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
  }

  private void SetState(State newState)
  {
    // Repeated requests for the current state are ignored, so each Enter handler runs only on a
    // real change.
    if (m_State == newState)
    {
      return;
    }

    m_State = newState;

    switch (m_State)
    {
      case State.Falling:
        EnterState_Falling();
        break;

      case State.Landed:
        EnterState_Landed();
        break;

      case State.Pinned:
        EnterState_Pinned();
        break;

      case State.Invalid:
        Log.ErrorOut("Formation::SetState - Unknown state");
        break;
    }
  }

  private void EnterState_Falling()
  {
    Log.DebugOut("Formation::EnterState_Falling");
  }

  private void EnterState_Landed()
  {
    Log.DebugOut("Formation::EnterState_Landed");
  }

  private void EnterState_Pinned()
  {
    Log.DebugOut("Formation::EnterState_Pinned");
  }

  private void FixedUpdateState_Falling()
  {
    // Leaving the vertical bounds while falling hands the formation to FormationMan for removal
    // before any landing check.
    if (IsInBounds() == false)
    {
      FormationMan.Instance.RemoveGameFormation(this);
      return;
    }

    if (IsCollisionFlagSet(CollisionFlags.SomethingBelow))
    {
      SetState(State.Landed);
    }
  }

  private void FixedUpdateState_Landed()
  {
  }

  private void FixedUpdateState_Pinned()
  {
    // Both position and velocity are reapplied each step, holding the formation in place against
    // gravity and pushes.
    transform.position = m_PinnedPosition;

    if (rigidbody2D)
    {
      rigidbody2D.velocity = Vector2.zero;
    }
  }

  private bool ValidateObjectBelow(GameObject objectBelow, Vector2 collisionNormal)
  {
    // Only templates are restricted; any other formation accepts whatever is below.
    if (IsTemplate)
    {
      // Unity's bool conversion is false for a null or destroyed object.
      if (objectBelow == false)
      {
        return false;
      }
      if (objectBelow.CompareTag("Formation") 
          || objectBelow.CompareTag("Sheep"))
      {
        return false;
      }
      // Requires a straight-up normal: a flat floor gives dot 1 and passes, while a 45 degree
      // slope gives about 0.707 and fails.
      if (Mathf.Approximately(Vector2.Dot(collisionNormal, Vector2.up), 1) == false)
      {
        return false;
      }
    }

    return true;
  }

  private bool IsInBounds()
  {
    if (LevelBoundsMan.Instance == null) //  can happen on level load
    {
      return true;
    }

    // Inclusive on both ends; only Y is checked, so any X is in bounds.
    return (transform.position.y >= LevelBoundsMan.Instance.MinY
            && transform.position.y <= LevelBoundsMan.Instance.MaxY);
  }

  // Collision Flags
  private void SetCollisionFlag(CollisionFlags flag) { m_CollisionFlags |= flag; } 
  private void UnsetCollisionFlag(CollisionFlags flag) { m_CollisionFlags &= ~flag; } 
  private bool IsCollisionFlagSet(CollisionFlags flag) { return ((m_CollisionFlags & flag) != 0); }

  // Trigger Flags
  private void SetTriggerFlag(TriggerFlags flag) { m_TriggerFlags |= flag; } 
  private void UnsetTriggerFlag(TriggerFlags flag) { m_TriggerFlags &= ~flag; } 
  private bool IsTriggerFlagSet(TriggerFlags flag) { return ((m_TriggerFlags & flag) != 0); }

  /// <summary>
  /// Highlight ourself if we are in the marquee area or not.
  /// </summary>
  /// <param name="bWithin"></param>
  public void SetFormationWithinReleaseMarquee(bool bWithin)
  {
    // If we are within the marquee highlight ourselves
    Sprite selectedSprite = null;
    
    if(bWithin)
    {
      // Inside the marquee the invalid-position sprite serves as the highlight; outside, the valid
      // one is restored.
      selectedSprite = m_InvalidPositionSprite;
    }
    else
    {
      selectedSprite = m_ValidPositionSprite;
    }
    
    
    if (selectedSprite != null
        && m_SpriteRenderers != null)
    {
      foreach (SpriteRenderer sr in m_SpriteRenderers)
      {
        if (sr.sprite != selectedSprite)
        {
          sr.sprite = selectedSprite;
        }
      }
    }
  }
  
  /// <summary>
  /// Check if we are inside the marquee and update our alert/sprites if we are.
  /// </summary>
  public bool IsWithinMarqueeArea(AbilityEnums.AbilityType abilityType = AbilityEnums.AbilityType.Release)
  {
    // Returns true as soon as one child sprite's position maps to the requested ability, Release
    // by default.
    if(SelectionMarquee.Instance == null)
    {
      return false;
    }
    
    if (m_SpriteRenderers != null)
    {
      // We query the area using this objects points. It's much faster in debug mode to use a pre -Allocated vector..
      Vector3 curPos;
      
      foreach (SpriteRenderer sr in m_SpriteRenderers)
      {
        if(sr != null && sr.gameObject != null)
        {
          curPos = sr.gameObject.transform.position;
         
          if(SelectionMarquee.Instance.WhatAbilityCouldIBe(curPos) == abilityType)
          {
            return true;
          }
        }
      }
    }
    
    return false;
  }
};
