using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's bar of ability buttons. The level's abilities are added to it one by one as it
/// shows; tapping a button chooses its ability, tapping it again gives the choice up. The
/// SelectionMarquee then aims the chosen ability, and each aim that does something uses the choice
/// up. The buttons are children of the grid, one for each ability and named after it, hidden until
/// their ability is added. Lives in the AbilityBar scene, and starts hidden.
/// </summary>
public class AbilityBar : MonoBehaviour
{
    [Tooltip("Holds the ability buttons, each named after its ability")]
    public UIGrid m_Grid;

    private static AbilityBar m_Instance = null;
    public static AbilityBar Instance
    {
        get { return m_Instance; }
    }

    private List<AbilityEnums.AbilityType> m_Abilities = new List<AbilityEnums.AbilityType>();
    private List<UIButton> m_Buttons = new List<UIButton>();
    private AbilityEnums.AbilityType m_SelectedAbility = AbilityEnums.AbilityType.None;

    void Awake()
    {
        m_Instance = this;

        if (m_Grid != null)
        {
            foreach (Transform button in m_Grid.transform)
            {
                button.gameObject.SetActive(false);
            }
        }
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    public void ShowAbilityBar()
    {
        gameObject.SetActive(true);
    }

    public void HideAbilityBar()
    {
        SelectAbility(AbilityEnums.AbilityType.None);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the ability's button, playing its tween if it has one, and lays the bar out again.
    /// An ability already on the bar is not added twice.
    /// </summary>
    public void AddAbility(AbilityEnums.AbilityType ability)
    {
        if (ability == AbilityEnums.AbilityType.None || m_Abilities.Contains(ability))
        {
            return;
        }

        Transform button = m_Grid != null ? m_Grid.transform.Find(ability.ToString()) : null;
        if (button == null)
        {
            Log.ErrorOut("AbilityBar::AddAbility - no button for " + ability);
            return;
        }

        m_Abilities.Add(ability);
        button.gameObject.SetActive(true);

        UIButton uiButton = button.GetComponent<UIButton>();
        if (uiButton != null)
        {
            uiButton.onClick.Add(new EventDelegate(delegate { OnAbilityButton(ability); }));
            m_Buttons.Add(uiButton);
        }

        UITweener tween = button.GetComponent<UITweener>();
        if (tween != null)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        m_Grid.Reposition();
    }

    /// <summary>
    /// While an ability is chosen the player's drags aim it, and while a button is held the touch
    /// is the bar's: either way the HUD is being used.
    /// </summary>
    public bool IsHudBeingUsed()
    {
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }
        if (m_SelectedAbility != AbilityEnums.AbilityType.None)
        {
            return true;
        }
        foreach (UIButton button in m_Buttons)
        {
            if (button != null && button.state == UIButtonColor.State.Pressed)
            {
                return true;
            }
        }
        return false;
    }

    public AbilityEnums.AbilityType GetSelectedAbility()
    {
        return m_SelectedAbility;
    }

    /// <summary>
    /// The chosen ability has been used by an aim; the next aim needs a new choice.
    /// </summary>
    public void UseSelectedAbility()
    {
        Log.DebugOut("AbilityBar::UseSelectedAbility - " + m_SelectedAbility);
        SelectAbility(AbilityEnums.AbilityType.None);
    }

    private void OnAbilityButton(AbilityEnums.AbilityType ability)
    {
        if (ability == m_SelectedAbility)
        {
            SelectAbility(AbilityEnums.AbilityType.None);
            return;
        }

        // A running tutorial may keep the choice for later
        if (InteractiveTutorialMan.Instance != null && !InteractiveTutorialMan.Instance.CanAbilityBeSelected())
        {
            return;
        }
        SelectAbility(ability);
    }

    private void SelectAbility(AbilityEnums.AbilityType ability)
    {
        if (ability != m_SelectedAbility)
        {
            Log.DebugOut("AbilityBar - ability chosen: " + ability);
            m_SelectedAbility = ability;
        }
    }
}
