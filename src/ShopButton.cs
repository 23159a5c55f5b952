/*
 * Keeps the shop button enabled only while the shop lists at least one real-currency item,
 * recolouring its child widgets to match, and on press either warns that in-app payments are
 * unavailable or records a shop visit and runs the base button behaviour.
 */
using UnityEngine;

public class ShopButton : DefaultMenuButton {
	// Update is called once per frame
	void Update () {

		if (m_Button != null)
		{
			bool hasRealCurrency = ShopData.GetNumShopItems(ShopData.ShopItemInformation.ShopItemCurrency.kSIC_Real) > 0;

			// Widgets are only recoloured when the state changes, not every frame.
			if (m_Button.isEnabled != hasRealCurrency)
			{
				m_Button.isEnabled = hasRealCurrency;
			
				UIWidget[] widgets = m_Button.GetComponentsInChildren<UIWidget>();
			
				if (widgets != null && widgets.Length > 0)
				{
					foreach (UIWidget widget in widgets)
					{
						if (widget != null && widget.gameObject != null && widget.gameObject != m_Button.gameObject)
						{
							widget.color = (hasRealCurrency) ? m_Button.defaultColor : m_Button.disabledColor;
						}
					}
				}
			}
		}
		
	}
	
	public override void OnButtonPress()
	{
		if (MenuScene.Exists())
		{
			if (!IAPMan.Instance.CanMakePayments()) 
			{
				string text = TextMan.Instance.GetText("FE.Android.IAPDisabled");
			
				MenuScene.Instance.CreateGenericPopup(string.Empty, text, GenericPopupScript.PopupStyle.Okay);
			}
			else
			{
				AnalyticsHelper.RegisterShopVisited();
			
				base.OnButtonPress();
			}
		}
	}
}
