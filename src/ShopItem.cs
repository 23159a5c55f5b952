/*
 * Drives one entry of the shop carousel. ShopScreen fills its public item fields and its parent
 * screen, then Start looks the item up in ShopData, sizes its widget and sets flags for a missing
 * cost, ownership and affordability. Each frame Update polls for a cost that arrives late.
 * Whenever the panel has scrolled, Update also scales the item by its distance from the panel
 * centre and tells the parent screen whether it is in view. All clickability rules meet in
 * SetButtonEnabledState, which reads the shared status flags and switches the collider.
 */
using UnityEngine;

[AddComponentMenu( "Flockers/Frontend/Shop/Base" )]
public class ShopItem : MonoBehaviour
{	
	[HideInInspector]
	public int m_ItemIndex = -1;
	
	[HideInInspector]
	public string m_ItemID = string.Empty;
	
	[HideInInspector]
	public string m_ItemTitle = string.Empty;
	
	
	[HideInInspector]
	public string m_ItemDescription = string.Empty;
	
	[HideInInspector]
	public string m_ItemSpecial = string.Empty;
	
	
	[HideInInspector]
	public string m_DisplayCost = string.Empty;
	
	
	[HideInInspector]
	public float m_GridWidth = 200.0f;
	
	[HideInInspector]
	public float m_GridHeight = 200.0f;
	
	
	// The scale it should be when it's at the center
	[Tooltip( "The scale it should be when it's at the center" )]
	public float	m_CenteredScale		= 1.5f;
	
	
	[Tooltip( "This is an object that we will enable and disable depending on if the item is in the center or not" )]
	public GameObject		m_ActiveEffect;

	[Tooltip( "This is an object that we will be enabled if you don't already have the item" )]
	public GameObject		m_UnownedEffect;

	[Tooltip( "This is an object that we will be enabled if you don't have a price yet" )]
	public GameObject		m_WaitingPrice;
	
	[Tooltip( "This is a game object that will be enabled if the item has any specil text to display" )]
	public GameObject		m_SpecialObject;
	
	[Tooltip( "This is a label that will display any special text that's required" )]
	public UILabel			m_SpecialText;
	
	[Tooltip( "This is an object that we will be enabled when the object is purchased" )]
	public GameObject		m_BoughtEffect;
	
	
	public UILabel		m_TitleLabel;
	
	public UILabel		m_DescriptionLabel;
	
	public UILabel		m_PriceLabel;
	
			
	
	/// <summary>
	/// Last panel x seen by Update. Starting at -1 makes the first frame recompute the scale unless
	/// the panel starts exactly at -1.
	/// </summary>
	private float		m_LastPanelX = -1.0f;
	
	
	private	UIPanel		m_MyPanel;
	
	private BoxCollider	m_MyCollider;
	
	private	UIButton	m_MyButton;
	
	
	private ShopScreen	m_ParentScreen;
	
	/// <summary>
	/// The values are single bits, so several states combine in the one integer held by
	/// m_ShopItemStatus.
	/// </summary>
	private enum ShopItemStatusFlags
	{
		InRangeOfCenter		= 1,
		WaitingForCost		= 2,
		CanAffordItem		= 4,
		HasBeenBought		= 8,
		Purchasing			= 16,
	}
	
	private FlagsHelper	m_ShopItemStatus = new FlagsHelper( 0 );
	
	
	
	
	public void SetParentScreen( ShopScreen screen )
	{
		m_ParentScreen = screen;
	}
	
	
	//-------------------------------
	//Start
	//
	//
	private void Start()
	{
		// Items not set up by ShopScreen keep index -1, and items with no ShopData entry have
		// nothing to show. Both kinds remove themselves.
		if ( m_ItemIndex == -1 )
		{
			Destroy( gameObject );
			return;
		}
		
		ShopData.ShopItemInformation item = ShopData.GetShopItem( m_ItemIndex );
		
		if ( item == null )
		{
			Destroy( gameObject );
			return;
		}

		
		m_MyPanel = NGUITools.FindInParents< UIPanel > ( gameObject );
		
		m_MyCollider = gameObject.GetComponentInChildren<BoxCollider>();
		
		m_MyButton = gameObject.GetComponentInChildren<UIButton>();
		
		UIWidget widget = gameObject.GetComponent<UIWidget>();

		if ( widget != null )
		{			
			widget.bottomAnchor.target		= m_MyPanel.transform;
			widget.ResetAnchors();
			widget.UpdateAnchors();

			// Width is 80% of the cell. Height is the cell divided by the centred scale, so the
			// fully scaled item fits the cell: a 200 cell with scale 1.5 gives 160 wide and
			// (int)133.3 = 133 high.
			widget.width	= (int) ( m_GridWidth * 0.8f );
			widget.height	= (int) ( m_GridHeight * ( 1.0f / m_CenteredScale ) );		
		}

		// From here m_GridWidth is the half-cell range used in Update; for example, 200 becomes
		// 100.
		m_GridWidth /= 2.0f;

		//	We don't have a cost yet	
		if ( m_DisplayCost.Length == 0 )
		{
			// UpdateCost clears this flag once ShopData supplies a non-empty cost.
			m_ShopItemStatus.SetFlag( ( int ) ShopItemStatusFlags.WaitingForCost );
			
			if ( m_WaitingPrice != null )
			{
				m_WaitingPrice.SetActive( true );
			}
		}
		
		m_ShopItemStatus.SetFlag( ( int ) ShopItemStatusFlags.CanAffordItem, ShopData.CanAffordItem( m_ItemID ) );
		
		if ( m_SpecialText != null )
		{
			if ( m_ItemSpecial.Length != 0 )
			{
				m_SpecialText.text = m_ItemSpecial;
				m_SpecialText.gameObject.SetActive( true );
			}
			else
			{
				m_SpecialText.gameObject.SetActive( false );
			}
		}
		
		if ( m_SpecialObject != null )
		{
			if ( m_ItemSpecial.Length != 0 )
			{
				m_SpecialObject.SetActive( true );
			}
			else
			{
				m_SpecialObject.SetActive( false );
			}
		}
		
		if ( item.HasBeenBought() )
		{
			m_ShopItemStatus.SetFlag( ( int ) ShopItemStatusFlags.HasBeenBought );
		}
		
		if ( m_UnownedEffect != null )
		{
			
			//	Consumable items never show the unowned effect
			if ( item.ItemIsConsumable ) 
			{
				m_UnownedEffect.SetActive( false );
			}
			else
			{
				// Non-consumables show the unowned effect until they are bought.
				m_UnownedEffect.SetActive	( !m_ShopItemStatus.IsFlagSet( ( int ) ShopItemStatusFlags.HasBeenBought ) );
			}
		}
		
		// The first flag check here leaves the item unclickable until Update finds it in range of
		// the centre.
		SetButtonEnabledState();
	}
	
	//--------------------------------
	//Update
	//
	//
	private void Update()
	{				
		if ( m_MyPanel )
		{
			// UpdateCost runs every frame, not only when the panel moves, so a cost that arrives
			// while the carousel is still also triggers a button refresh.
			bool forceUpdate = UpdateCost();
			
			float panelX = m_MyPanel.transform.localPosition.x;
			
			// Scale and view state are recomputed only when the panel has scrolled.
			if ( m_LastPanelX != panelX )
			{
			
				m_LastPanelX = panelX;
				
				// The panel moves opposite to its content, so the negated panel x is the content
				// position now at the centre. The distance is how far this item sits from that
				// point.
				float distance = Mathf.Abs( gameObject.transform.localPosition.x - ( panelX * -1.0f ) );
				
				if ( distance < m_GridWidth )
				{
					m_ShopItemStatus.SetFlag( ( int ) ShopItemStatusFlags.InRangeOfCenter );
					
					// Worked example: with half-width 100 and distance 25, percInView is 0.75 and
					// the scale is (1.5 - 1) * 0.75 + 1 = 1.375. At distance 0 the scale is
					// m_CenteredScale, and near the range edge it approaches 1.
					float percInView = ( m_GridWidth - distance ) / m_GridWidth;
					
					float newScale = ( ( m_CenteredScale - 1.0f ) * percInView )  + 1.0f;

					gameObject.transform.localScale = new Vector3( newScale, newScale, newScale );
					
					if ( newScale > 0.0f && m_ParentScreen != null )
					{
						// The parent screen records this item as the one in view and fades its
						// labels by percInView.
						m_ParentScreen.SetItemInView( this, percInView );
					}
					
					forceUpdate = true;
				}
				else
				{
					// The flag makes the reset and the LeavingInView call happen once, when the
					// item leaves range, not on every scroll while it is far away.
					if ( m_ShopItemStatus.IsFlagSet( ( int ) ShopItemStatusFlags.InRangeOfCenter ) == true )
					{
						gameObject.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
						
						m_ShopItemStatus.ClearFlag( ( int ) ShopItemStatusFlags.InRangeOfCenter );
						
						if ( m_ParentScreen != null )
						{
							m_ParentScreen.LeavingInView( this );
						}
						forceUpdate = true;
					}
				}
			}
			
			if ( forceUpdate )
			{
				SetButtonEnabledState();
			}			
		}
	}
		
	/// <summary>
	/// Only the collider is toggled here. SetButtonEnabledState keeps it off while Purchasing is
	/// set.
	/// </summary>
	public void SetPurchasingState( bool purchasing )
	{
		m_ShopItemStatus.SetFlag( ( int ) ShopItemStatusFlags.Purchasing, purchasing );
		
		if ( m_MyCollider != null )
		{
			m_MyCollider.enabled = !purchasing;
		}
	}
	
	//-------------------------------------
	//SetButtonEnabledState
	//
	//
	private void SetButtonEnabledState()
	{
		// The item is clickable only when it is in range of the centre, its cost is known and it is
		// not being purchased.
		bool canBeClicked = true;
				
		//	Buttons can't be clicked if they're not in the center of the screen
		if ( m_ShopItemStatus.IsFlagSet( ( int ) ShopItemStatusFlags.InRangeOfCenter ) == false )
		{
			canBeClicked = false;
		}
	
		//	Buttons can't be clicked while their purchase is in progress
		if ( m_ShopItemStatus.IsFlagSet( ( int ) ShopItemStatusFlags.Purchasing ) == true )
		{
			canBeClicked = false;
		}
		
		//	If the cost has not arrived yet, then the button can't be clicked
		if ( m_ShopItemStatus.IsFlagSet( ( int ) ShopItemStatusFlags.WaitingForCost ) == true )
		{
			canBeClicked = false;
		
			// The waiting-price object is kept in step with the WaitingForCost flag every time
			// this runs.
			if ( m_WaitingPrice != null )
			{
				m_WaitingPrice.SetActive( true );
			}
		}
		else
		{
			if ( m_WaitingPrice != null )
			{
				m_WaitingPrice.SetActive( false );
			}
		}
		
		if ( m_MyCollider != null )
		{
			m_MyCollider.enabled = canBeClicked;
		}
		
		// A disabled button is returned to its Normal state so it does not keep a hover or pressed
		// look while its collider is off.
		if ( m_MyButton != null && !canBeClicked )
		{
			m_MyButton.state = UIButtonColor.State.Normal;
		}
	}
	
	//-------------------------------------
	//SetActiveEffectState
	//
	//
	public void SetActiveEffectState( bool enabled )
	{
		if ( m_ActiveEffect != null )
		{
			m_ActiveEffect.SetActive( enabled );
		}
	}
	
	//-------------------------------------
	//SetBoughtStatus
	//
	//
	public void SetBoughtStatus( bool bought )
	{
		// Unlike Start, this shows the unowned effect for any item not bought, whether consumable
		// or not.
		m_ShopItemStatus.SetFlag( ( int ) ShopItemStatusFlags.HasBeenBought, bought );
		
		if ( m_UnownedEffect != null )
		{
			m_UnownedEffect.SetActive( !bought );
		}
	}
	
	//---------------------------------
	//PlayPurchasedEffect
	//
	//
	public void PlayPurchasedEffect()
	{	
		if ( audio != null )
		{ 
			audio.Play();
		}
		
		if ( m_BoughtEffect != null )
		{
			m_BoughtEffect.gameObject.SetActive( true );
		}
	}
	
	//-------------------------------------
	//ItemClicked
	//
	//
	public void ItemClicked()
	{
		if ( m_ParentScreen != null )
		{
			// Clicks are forwarded by index; ShopScreen decides whether a purchase starts.
			m_ParentScreen.ItemClicked( m_ItemIndex );
		}
	}
	
	
	public bool UpdateCost()
	{
		ShopData.ShopItemInformation item = ShopData.GetShopItem( m_ItemIndex );
		
		//	Get the cost
		if ( item != null && m_ShopItemStatus.IsFlagSet( ( int ) ShopItemStatusFlags.WaitingForCost ) == true )
		{
			m_DisplayCost = item.ItemDisplayCost;

			if ( m_DisplayCost != null && m_DisplayCost.Length != 0 )
			{
				m_ShopItemStatus.SetFlag( ( int ) ShopItemStatusFlags.WaitingForCost, false );
				
				if ( m_WaitingPrice != null )
				{
					m_WaitingPrice.SetActive( false );
				}
				
				// The price label was made with the empty cost, so it gets the price now
				if ( m_PriceLabel != null )
				{
					m_PriceLabel.text = m_DisplayCost;
				}
				
				// True only on the frame the cost arrives, such as ItemDisplayCost changing from
				// empty to a price, so Update refreshes the button. The price label can be null
				// for items already bought, because ShopScreen makes none for them.
				return true;
			}
		}
		
		return false;
	}
}
