using UnityEngine;

/// <summary>
/// Confirms spending currency to unlock a level. SetLevel must run first, because -1 means no level
/// is set.
/// </summary>
public class UnlockLevelPanel : MonoBehaviour
{
    int m_LevelNumber = -1;
    int m_iLevelUnlockCost = 200;

	public void OnAccept()
	{
        if (m_LevelNumber != -1)
        {
            Log.DebugOut("UnlockLevelPanel::OnAccept clicked. Unlock level " + m_LevelNumber);
            // A balance equal to the cost is enough, and the debit then leaves zero.
            if (VirtualCurrencyMan.Instance.GetBalance() >= m_iLevelUnlockCost)
            {
                // Debit virtual currency balance
                VirtualCurrencyMan.Instance.SetBalance(VirtualCurrencyMan.Instance.GetBalance() - m_iLevelUnlockCost);

                // Unlock the level, as a boss unlock from the level info popup does
                if( PlayerProgressMan.Instance != null )
                {
                    PlayerProgressMan.Instance.GetLevelData(m_LevelNumber).m_Unlocked = true;
                }
                OnCancel();
            }
            else
            {
                // This panel closes before the popup opens, so the popup sits on top of what
                // remains.
                OnCancel();
                // Create not enough wool popup only if we are at the main menu
                if (MenuScene.Exists())
                {
                    MenuScene.Instance.CreatePopup("Popups/NotEnoughWoolPanel", false);
                }
            }
        }
        else
        {
            Log.ErrorOut("SetLevel hasn't been called");
        }
	}

    public void OnCancel()
    {
        if (MenuScene.Exists())
        {
            MenuScene.Instance.RemoveTopPopup();
        }
    }

    public void SetLevel(int levelNumber)
    {
        m_LevelNumber = levelNumber;
    }

}
