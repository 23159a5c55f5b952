using UnityEngine;

/// <summary>
/// Script to handle buy hint panel.
/// </summary>
public class BuyHintsPanel : MonoBehaviour
{
	/// <summary>
	/// Price of one hint in wool; the balance must be at least this before anything is deducted.
	/// </summary>
	private int m_iHintCost = 100;
	private string m_LevelToLoadName = string.Empty;
	/// <summary>
	/// -1 means SetLevel has not been called, and OnAccept refuses to buy in that state.
	/// </summary>
	private int m_LevelNumber = -1;

	/// <summary>
	/// Must be called before the panel can buy anything, otherwise OnAccept only logs an error and
	/// closes.
	/// </summary>
	public void SetLevel(int levelNumber, string levelToLoadName)
	{
		m_LevelNumber = levelNumber;
		
		m_LevelToLoadName = levelToLoadName;
	}
	
	/// <summary>
	/// Called when buy hint button is clicked.
	/// </summary>
	public void OnAccept()
	{
		Log.DebugOut("BuyHintsPanel::OnAccept clicked. Buy a hint.");
		
		// Wool is only deducted after both the balance and the level info pass their checks, so a
		// failed check never costs the player.
		int iCurrentWoolBalance = VirtualCurrencyMan.Instance.GetBalance();
		
		// Check we have the wool needed
		if(iCurrentWoolBalance >= m_iHintCost)
		{
			// Make sure that level number has been set and that LevelToLoadName is a valid string.
			if(m_LevelNumber != -1 && string.IsNullOrEmpty(m_LevelToLoadName) == false)
			{
				
				// Deduct the hint cost from the itmes balance.
				VirtualCurrencyMan.Instance.SetBalance(VirtualCurrencyMan.Instance.GetBalance() - m_iHintCost);
				
				// Save that the player has bought a hint and wants to use it.
				SaveData.SetInt("HintsActive", 1, true);
				
				// Save which level we are going into for the sake of placing down hints
				SaveData.SetInt("CurrentLevel", m_LevelNumber, true);
				
				// Load the level straight away.
				Application.LoadLevel(m_LevelToLoadName);
			}
			else
			{
				Log.ErrorOut("BuyHintsPanel::OnAccept - invalid level info. Has SetLevel been called?");
				
				// Remove the buy hint panel by calling OnCancel. We failed to start the level and buy a hint.
				OnCancel();
			}
		}
		else
		{
			// Remove the buy hint panel by calling OnCancel. We failed to start the level and buy a hint.
			OnCancel();
			
			// Check the menu scene exists
			if(MenuScene.Exists())
			{
				// We don't have enough wool to buy a hint pop up the prompt to buy more wool
				MenuScene.Instance.CreatePopup("Popups/NotEnoughWoolPanel", false);
			}
		}
	}
	
	/// <summary>
	/// Called when you click cancel button.
	/// </summary>
	public void OnCancel()
	{
		// Attept to remove the panel
		if(MenuScene.Exists() == true)
		{
			MenuScene.Instance.RemoveTopPopup();
		}
	}
}
