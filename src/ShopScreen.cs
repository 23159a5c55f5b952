/*
 * Builds and runs one shop screen. Start creates a ShopItem child in the grid for every ShopData
 * item bought with m_ItemsBoughtWith, then clones the title, description and price labels once per
 * item. ShopItems report as they scroll near to or away from the centre. UpdateText swaps the
 * screen's label fields to the centred item's clones, and SetHowMuchInView fades them. Clicking a
 * real-currency item starts an IAPMan purchase, which Update polls until it ends, then removes the
 * connecting popup and picks a popup by result code.
 */
using UnityEngine;

[AddComponentMenu( "Flockers/Frontend/Shop/Screen" )]
public class ShopScreen : MonoBehaviour
{	
		
	[Tooltip( "What type of items should the shop contain" )]
	public ShopData.ShopItemInformation.ShopItemCurrency m_ItemsBoughtWith;

	
	[Tooltip( "This the the Title label" )]
	[Space( 10.0f )]
	public UILabel		m_TitleLabel;
	
	[Tooltip( "This the the description label" )]
	public UILabel		m_DescriptionLabel;
	
	[Tooltip( "This the the Price label" )]
	public UILabel		m_PriceLabel;
	
	
	[Tooltip( "This is the grid control used to display items" )]
	public UIGrid		m_Grid;
		
	
	
	
	
	
	[Tooltip( "The sound thats played when a new item is center screen" )]
	public AudioSource	m_ItemChangedAudio;
				
	
	/// <summary>
	/// The item whose range covers the centre and that reported in last. It is null after that item
	/// leaves.
	/// </summary>
	protected ShopItem	m_CurrentItemInView;
	
	/// <summary>
	/// Last percInView passed to SetItemInView, kept so repeated values are skipped.
	/// </summary>
	private float		m_PercItemInView;
	
	private enum State
	{
		DisplayingProducts,
		PurchasingRealProduct,
		DisplayingRetryLaterPopup,
		DisplayingPurchaseErrorPopup,
	}
	
	private	State	m_State;
	
	/// <summary>
	/// Id of the connecting popup shown while a purchase runs; -1 when none is up.
	/// </summary>
	private int m_ConnectingPopupId = -1;
	

	
	public virtual void Start()
	{
		// PopulateList must come first, because CreateItemLabels reads the ShopItems it adds to
		// the grid.
		PopulateList();
		
		CreateItemLabels();
		
		m_State = State.DisplayingProducts;
	}
	
	//--------------------------
	//Update
	//
	//
	private void Update()
	{
		// Only PurchasingRealProduct needs per-frame work. The popup states wait for their dismiss
		// callbacks to set DisplayingProducts.
		switch ( m_State )
		{
		
		case State.PurchasingRealProduct:
			
			if ( IAPMan.Instance.IsProcessingPurchase() == false )
			{
				if ( m_ConnectingPopupId != -1 )
				{
					MenuScene.Instance.RemovePopupByID( m_ConnectingPopupId );
					
					m_ConnectingPopupId = -1;
				}
			
				// Result codes 503, 500, 400 and 10000 each open a popup and hold the screen in a
				// popup state. Any other code goes straight back to DisplayingProducts.
				switch (IAPMan.Instance.GetPurchaseResultCode())
				{		
				
				case 503:
					MenuScene.Instance.CreateGenericPopup( TextMan.Instance.GetText( "FE.Popup.PurchaseFailed.Generic" ), TextMan.Instance.GetText( "FE.Popop.PurchaseRetryLater" ), GenericPopupScript.PopupStyle.Okay, new GenericPopupScript.ButtonCallback( OnDismissRetryLaterPopup ), null, GenericPopupScript.CloseFlags.YesButton );
					m_State = State.DisplayingRetryLaterPopup;
					break;
				
				case 500:
					MenuScene.Instance.CreateGenericPopup( TextMan.Instance.GetText( "FE.Popup.PurchaseFailedTitle" ), TextMan.Instance.GetText( "FE.Popup.PurchaseFailed.Generic" ), GenericPopupScript.PopupStyle.Okay, null, new GenericPopupScript.ButtonCallback( OnDismissPurchaseErrorPopup ), GenericPopupScript.CloseFlags.YesButton );
					m_State = State.DisplayingPurchaseErrorPopup;
					break;
					
				case 400:
					MenuScene.Instance.CreateGenericPopup( TextMan.Instance.GetText( "FE.Popup.PurchaseFailedTitle" ), TextMan.Instance.GetText( "FE.Popup.PurchaseFailed.BadRequest" ), GenericPopupScript.PopupStyle.Okay, null, new GenericPopupScript.ButtonCallback( OnDismissPurchaseErrorPopup ), GenericPopupScript.CloseFlags.YesButton );
					m_State = State.DisplayingPurchaseErrorPopup;
					break;
							
				case 10000:
					MenuScene.Instance.CreateGenericPopup( TextMan.Instance.GetText( "FE.Popup.PurchaseFailedTitle" ), TextMan.Instance.GetText( "FE.Popup.PurchaseFailed.PurchaseError" ), GenericPopupScript.PopupStyle.Okay, null, new GenericPopupScript.ButtonCallback( OnDismissPurchaseErrorPopup ), GenericPopupScript.CloseFlags.YesButton );
					m_State = State.DisplayingPurchaseErrorPopup;
					break;
					
				default:
					m_State = State.DisplayingProducts;
					break;
				}
			}
			
			break;
		}
	}

	private void OnDismissRetryLaterPopup()
	{
		m_State = State.DisplayingProducts;
	}
	
	private void OnDismissPurchaseErrorPopup()
	{
		m_State = State.DisplayingProducts;
	}
	
	//-------------------------------
	//PopulateList
	//
	//
	private void PopulateList()
	{			
		// The grid's cell size is copied into each item so ShopItem can size its widget and work
		// out its in-view range.
		float itemWidth = m_Grid.cellWidth;
		
		float itemHeight = m_Grid.cellHeight;
		
		
		int noShopItems = ShopData.GetTotalShopItems();

		// Item indices run from 0 to GetTotalShopItems - 1. The index, not the ID, is stored in
		// the item and later passed back through ItemClicked.
		for ( int i = 0; i < noShopItems; ++i )
		{
			ShopData.ShopItemInformation item = ShopData.GetShopItem( i );

			//	Make sure it's part of the right group
			if ( item != null )
			{
				if ( item.ItemCurrencyType != m_ItemsBoughtWith )
				{
					continue;
				}
	
				if ( item.ItemPrefabName == null || item.ItemPrefabName.Length == 0 )
				{
					continue;
				}
					
				// The prefab is loaded by path from Resources. Failures are logged and the item is
				// skipped.
				GameObject prefab = Resources.Load( item.ItemPrefabName, typeof( GameObject ) ) as GameObject;
				if ( prefab == null )
				{
					Log.ErrorOut( "ShopScreen.PopulateList - Could not create(" + item.ItemPrefabName + ")" );
					continue;
				}
					
				ShopItem shopItem = prefab.GetComponent< ShopItem >();
					
				if ( shopItem == null )
				{
					Log.ErrorOut( "ShopScreen.PopulateList - Not a shop item prefab(" + item.ItemPrefabName + ")" );
					continue;
				}
					
				// These values are written onto the loaded prefab, so the copy made by AddChild
				// starts with them and ShopItem.Start reads them there.
				shopItem.m_ItemIndex			= i;
				shopItem.m_ItemID		 		= item.ItemID;
				shopItem.m_ItemTitle			= item.ItemName;
				shopItem.m_ItemDescription		= item.ItemDescription;
				shopItem.m_GridWidth			= itemWidth;
				shopItem.m_GridHeight			= itemHeight;
				shopItem.m_DisplayCost			= item.ItemDisplayCost;
				shopItem.m_ItemSpecial			= item.ItemSpecialText;
				
					
				UIWidget widget = prefab.GetComponent<UIWidget>();
					
				// An item without a UIWidget is skipped and not added, even though its fields were
				// already written above.
				if ( widget == null )
				{
					Log.ErrorOut( "ShopScreen.PopulateList - Not a shop item prefab with a widget(" + item.ItemPrefabName + ")" );
					continue;
				}
					
				// Here the widget is 80% of the cell width and the full cell height;
				// ShopItem.Start resizes it again.
				widget.width	= (int) ( itemWidth * 0.8f );
				widget.height	= (int) ( itemHeight);
				
				NGUITools.AddChild( m_Grid.gameObject, prefab );
			}
		}
		
		m_Grid.Reposition();
		
		// Every ShopItem under the grid, including any not added above, gets this screen as its
		// parent, so its in-view and click reports arrive here.
		ShopItem[] items = m_Grid.GetComponentsInChildren<ShopItem>();

		if ( items != null && items.Length > 0 )
		{
			foreach ( ShopItem item in items )
			{					
				item.SetParentScreen( this );
			}
		}
	}
	
	
	private void CreateItemLabels()
	{
		ShopItem[] items = m_Grid.GetComponentsInChildren<ShopItem>();
		
		if ( items.Length > 0 )
		{
			foreach ( ShopItem item in items )
			{		
				// Each item gets its own clones of the template labels, placed under the same
				// parents and hidden until UpdateText shows the centred item's clones.
				UILabel titleLabel = Instantiate( m_TitleLabel ) as UILabel;
				
				UILabel descriptionLabel = Instantiate( m_DescriptionLabel ) as UILabel;
				
				if ( titleLabel != null )
				{
					titleLabel.transform.parent = m_TitleLabel.transform.parent;
					// Setting transform.parent keeps world scale, so local scale is reset to 1
					// under the new parent.
					titleLabel.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
					
					titleLabel.text = item.m_ItemTitle;
					
					item.m_TitleLabel = titleLabel;
					
					item.m_TitleLabel.gameObject.SetActive( false );
				}
				
				if ( descriptionLabel != null )
				{
					descriptionLabel.transform.parent = m_DescriptionLabel.transform.parent;
					descriptionLabel.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
					
					descriptionLabel.text = item.m_ItemDescription;
						
					item.m_DescriptionLabel = descriptionLabel;
					
					item.m_DescriptionLabel.gameObject.SetActive( false );				
				}
				
				// Looked up by ID here, unlike PopulateList, which uses the index.
				ShopData.ShopItemInformation info = ShopData.GetShopItem( item.m_ItemID );
				
				// Items already bought get no price label, so UpdateText shows no price for them.
				if ( info.HasBeenBought() == false )
				{
					UILabel priceLabel = Instantiate( m_PriceLabel ) as UILabel;
					
					if ( priceLabel != null )
					{
						priceLabel.transform.parent = m_PriceLabel.transform.parent;
						priceLabel.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
						
						priceLabel.text = item.m_DisplayCost;
						
						item.m_PriceLabel = priceLabel;					
						
						item.m_PriceLabel.gameObject.SetActive( false );
					}
				}
			}
		}
					
		// Only the title template is hidden here; from now on the title shown is an item clone.
		m_TitleLabel.gameObject.SetActive( false );
	}
	
	//----------------------------------------
	//SetItemInView
	//
	//
	public void SetItemInView( ShopItem item, float percinView )
	{
		bool updateText = false;
		
		// A new centred item plays the change sound once. Moves of the same item only refresh the
		// text and fade.
		if ( m_CurrentItemInView != item)
		{
			m_CurrentItemInView = item;
			
			updateText = true;
			
			if ( m_ItemChangedAudio != null )
			{
				m_ItemChangedAudio.Play();
			}	
		}
			
		// percInView changes on most scroll frames, so the fade updates continuously while the
		// carousel moves.
		if ( percinView != m_PercItemInView )
		{
			m_PercItemInView = percinView;
			
			updateText = true;
		}

		if ( updateText )
		{
			UpdateText();
			
			SetHowMuchInView( percinView );
		}
	}
	
	
	//-------------------------------
	//SetHowMuchInView
	//
	//
	public virtual void SetHowMuchInView( float percInView )
	{
		Color labelColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
				
		// A percInView of 1, with the item exactly centred, gives fully opaque labels. A value of
		// 0.5, halfway to the edge of its range, gives alpha 0.5.
		float alpha = 1.0f * percInView;
		
		if ( m_TitleLabel != null )
		{
			labelColor = m_TitleLabel.color;
			
			labelColor.a = alpha;
			
			m_TitleLabel.color = labelColor;
		}
		
		if ( m_DescriptionLabel != null )
		{
			labelColor = m_DescriptionLabel.color;
			
			labelColor.a = alpha;
			
			m_DescriptionLabel.color = labelColor;
		}
		
		if ( m_PriceLabel != null )
		{
			labelColor = m_PriceLabel.color;
			
			labelColor.a = alpha;
			
			m_PriceLabel.color = labelColor;
		}
	}
	
	//-------------------------------
	//LeavingInView
	//
	//
	public void LeavingInView( ShopItem item )
	{
		// Only the item currently recorded as centred clears it; a report from any other item is
		// ignored. UpdateText does nothing when the item is null, so the last item's labels stay
		// visible.
		if ( m_CurrentItemInView == item )
		{
			m_CurrentItemInView = null;
			
			UpdateText();
		}
	}
	
	//------------------------------------
	//UpdateText
	//
	//
	public virtual void UpdateText()
	{
		if ( m_CurrentItemInView != null )
		{
			// Each label field is swapped only when both labels exist and differ. The old label is
			// hidden, and the field takes the item's clone and shows it.
			if ( m_TitleLabel != null && m_CurrentItemInView.m_TitleLabel != null && m_TitleLabel != m_CurrentItemInView.m_TitleLabel )
			{
				m_TitleLabel.gameObject.SetActive( false );
				
				m_TitleLabel = m_CurrentItemInView.m_TitleLabel;
			
				m_TitleLabel.gameObject.SetActive( true );
			}
			
			if ( m_DescriptionLabel != null && m_CurrentItemInView.m_DescriptionLabel != null && m_DescriptionLabel != m_CurrentItemInView.m_DescriptionLabel )
			{
				m_DescriptionLabel.gameObject.SetActive( false );
				
				m_DescriptionLabel = m_CurrentItemInView.m_DescriptionLabel;
			
				m_DescriptionLabel.gameObject.SetActive( true );
			}
			
			if ( m_PriceLabel != null && m_CurrentItemInView.m_PriceLabel != null && m_PriceLabel != m_CurrentItemInView.m_PriceLabel )
			{
				m_PriceLabel.gameObject.SetActive( false );
				
				m_PriceLabel = m_CurrentItemInView.m_PriceLabel;
			
				m_PriceLabel.gameObject.SetActive( true );
			}
			
			// An item with no price label (one already bought) shows no price.
			if ( m_PriceLabel != null )
			{
				// Worked example: moving from an unbought item to a bought one leaves m_PriceLabel
				// on the unbought item's label, because the swap above needs a non-null clone.
				// This line then hides that label.
				m_PriceLabel.gameObject.SetActive( m_CurrentItemInView.m_PriceLabel != null );
			}
		}
	}
	
	//-----------------------------------
	//ItemClicked
	//
	//
	public virtual void ItemClicked( int index )
	{
		ShopData.ShopItemInformation item = ShopData.GetShopItem( index );
		// Only real-currency items go through IAPMan. The screen changes state only when
		// PurchaseProduct returns true.
		if ( item != null && item.ItemCurrencyType == ShopData.ShopItemInformation.ShopItemCurrency.kSIC_Real && IAPMan.Instance.PurchaseProduct( item.ItemID ) == true )
		{
			m_ConnectingPopupId = MenuScene.Instance.CreatePopup( "Popups/ConnectingToServerPopUp", false );

			m_State = State.PurchasingRealProduct;
		}
	}
}
