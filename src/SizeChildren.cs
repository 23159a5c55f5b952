/*
 * Sizes every ShopItem child of a UIGrid to fractions of the grid's cell, in Awake and on demand
 * from the component's context menu. It also gives each item a grid width of half a cell and a
 * grid height of a full cell.
 */
using UnityEngine;


[AddComponentMenu( "Flockers/Frontend/Shop/Size Children" )]
public class SizeChildren : MonoBehaviour 
{
	
	// The width of the items as a percentage of the Cell Width
	[Tooltip( "The width of the items as a percentage of the Cell Width" )]
	public float m_WidthScale = 0.8f;
	
	/// <summary>
	/// Height as a fraction of the cell height. For example, a 200 cell with width scale 0.8 and
	/// height scale 1.0 gives widgets 160 by 200.
	/// </summary>
	public float m_HeightScale = 1.0f;
	
	//-------------------------------
	//Awake
	//
	//
	void Awake () 
	{
		UpdateItemsSize();
	}
	
	//-----------------------------------
	//Start
	//
	//
	void Start () 
	{
	}
	
	//-------------------------------
	//UpdateItemsSize
	//
	//
	[ContextMenu( "Size Shop Items" )]
	public void UpdateItemsSize()
	{
		ShopItem[] items = gameObject.GetComponentsInChildren<ShopItem>();	
		
		UIGrid grid = gameObject.GetComponent<UIGrid>();
		
		if ( grid != null && items.Length != 0 )
		{
			float gridWidth = grid.cellWidth;
			float gridHeight = grid.cellHeight;
			
			foreach ( ShopItem item in items )
			{
				UIWidget widget = item.gameObject.GetComponent<UIWidget>();

				if ( widget != null )
				{
					widget.width	= (int) ( gridWidth * m_WidthScale );
					widget.height	= (int) ( gridHeight * m_HeightScale );
				}
				
				item.m_GridWidth = ( gridWidth / 2.0f );
				
				item.m_GridHeight = gridHeight;
			}
		}
	}
}
