/*
 * Wraps the shop panel: it registers itself as a static instance on Awake, and Init, called by
 * K2HUD_Main, sizes the overlay, initialises the item menu, unlocks input and fills the balance
 * labels. IsOpened shows the panel by activating it at the origin, or hides it by moving it off to
 * y 768 and deactivating it. Refresh reads the three balances from the main player and asks the
 * menu to update its rows. EnableShop and DisableShop block or allow clicks by toggling the
 * collider on ShopMask.
 */
using UnityEngine;

/// <summary>
/// Key2HUD's shop controll
/// </summary>
public class K2HUD_Shop : NGUIControlBase
{
	//-----------------------
	// shop controll
	public K2HUD_ShopMenu HUD_ShopMenu;
	
	//-------------------
	// overlay sprite
	// 當 shop 開啟時會放在 shop 最下層作為遮罩的 collider
	public UISprite OverlaySprite;
	[SerializeField] private UISprite OverlayBar;
	
	//-------------------
	// balance display

	public UILabel CoinLabel; //銀戒指
	public UILabel FameLabel; //名聲
	public UILabel GoldLabel; //黃金

	
	//---------------
	// button
	public UIImageButton ReturnButton;
	public UIImageButton HomeButton;
	public UISprite ShopMask;

	//----------------------
	//
	private static K2HUD_Shop m_Inst = null;
	
	//---------------------
	// EVENTS
		
	private void Awake()
	{
		// K2HUD_ShopMenu.Init checks its caller against this instance, so it must be set before
		// Init runs.
		m_Inst = this;
		
		ControlUpdateEnabled = false;
	}
	
	private void OnDestroy()
	{
		HUD_ShopMenu = null;
		OverlaySprite = null;
	
		CoinLabel = null;
		FameLabel = null;
		GoldLabel = null;
		
		ReturnButton = null;
		HomeButton = null;
		m_Inst = null;
		
		MRelease.ClearAllObjectPoint(this);
	}

	public static K2HUD_Shop Instance {
		get{
			return m_Inst;
		}
	}
		
	//------------------
	// REAL 
	
	public void Init(K2HUD_Main _ParentControl)
	{
		if(K2HUD_Main.Instance != _ParentControl) return;
		
		// set overlay
		if(OverlaySprite)
		{
			// visible
			OverlaySprite.enabled = K2HUD_Main.Instance.EnableShopOverlay;
			// set local scale
			OverlaySprite.transform.localScale = K2HUD_Main.Instance.HUDScaleSize;
		}

		if (OverlayBar)
		{
			Vector3 temp = OverlayBar.transform.localScale;
			// The bar is widened to 17 units beyond the HUD width; for example, an HUDScaleSize.x
			// of 1024 gives a scale x of 1041. The y and z scale are kept.
			temp.x = 17 + K2HUD_Main.Instance.HUDScaleSize.x;
			OverlayBar.transform.localScale = temp;
		}

		// set hud shop
		if(HUD_ShopMenu)
		{
			HUD_ShopMenu.Init(this);
		}

		// Input is unlocked before the first refresh so the freshly loaded rows can be clicked.
		EnableShop();
		this.Refresh();
	}

	//=======================
	// shop 允許操作
	public void EnableShop()
	{
		// While the mask's collider is enabled it takes the clicks, so turning it off here is what
		// lets the shop be used.
		if ((ShopMask != null) && (ShopMask.collider != null))
		{
			ShopMask.collider.enabled = false;
		}
	}
	
	//=======================
	// shop disable 不允許操作
	public void DisableShop()
	{
		if ((ShopMask != null) && (ShopMask.collider != null))
		{
			ShopMask.collider.enabled = true;
		}
	}
	
	//======================
	// close shop
	public void Close()
	{
		K2HUD_Main.Instance.CloseShop();
	}
	
	//===================
	// LeaveGame
	public void LeaveGame()
	{
		K2HUD_Main.Instance.LeaveGame();
	}
	
	//------------------
	// Properties
	
	//-------------------
	// refresh display
	
	public void Refresh()
	{
		// The labels map as follows: Coin shows Silver, Fame shows FriendPoint and Gold shows
		// Money.
		this.Coin = this.MainPC_Coin;
		this.Fame = this.MainPC_Fame;
		this.Gold = this.MainPC_Gold;
		
		if(HUD_ShopMenu)
		{
			HUD_ShopMenu.RefreshShop();
		}

	}
	
	//----------------
	// shop visible or not
	
	public bool IsOpened
	{
		set{
			if(value)
			{
				
				// Opening requires ReturnButton and HomeButton to be assigned; their sprites are
				// made pixel-perfect after activation and the balances and rows are refreshed.
				base.gameObject.SetActiveRecursively(true);
				base.gameObject.transform.localPosition = Vector3.zero;
				ReturnButton.target.MakePixelPerfect();
				HomeButton.target.MakePixelPerfect();
				this.Refresh();
			}
			else
			{
				// The panel is moved off screen before it is deactivated.
				base.gameObject.transform.localPosition = new Vector3(0, 768, 0);
				base.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	//------------------
	// set which menu it showing on.

	public int MenuIndex
	{
		set{
			if(HUD_ShopMenu)
			{
				// Switching tabs only scrolls the menu; it does not reload the rows.
				this.HUD_ShopMenu.ItemTypeIndex = value;
			}
		}
	}

	//--------------
	// balance
	
	public int Coin
	{
		set{
			if(CoinLabel)
			{
				CoinLabel.text = value.ToString();
			}
		}
	}
	
	public int Fame
	{
		set{
			if(FameLabel)
			{
				FameLabel.text = value.ToString();
			}
		}
	}
	
	public int Gold
	{
		set{
			if(GoldLabel)
			{
				GoldLabel.text = value.ToString();
			}
		}
	}
	
	//-------------------
	// data from main pc
	private int MainPC_Coin
	{
		get{
			if(K2HUD_Main.MainPlayer)
			{
				return K2HUD_Main.MainPlayer.Silver; //2012-05-21 銀幣代表名聲
			}
			
			return 0;
		}
	}
	
	private int MainPC_Fame
	{
		get
		{
			if(K2HUD_Main.MainPlayer)
			{
				return K2HUD_Main.MainPlayer.FriendPoint;
			}
			
			return 0;
		}
	}
	
	private int MainPC_Gold
	{
		get{
			if(K2HUD_Main.MainPlayer)
			{
				return K2HUD_Main.MainPlayer.Money;
			}
			
			return 0;
		}
	}
}
