/*
 * Shop popup for gems, money packs and timed ad rewards. Start caches item counts and binds the
 * fixed top items. It also listens for completed purchases to grant tickets, rolls or gems, and
 * registers a timer callback that keeps an ad video loading and drives the countdown on the first
 * money item's button. Show and OnBtnTab fill the child item views from the shop table for the
 * selected type, and the scroller callbacks read the same type and the cached counts.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using System;
using SA.iOS.StoreKit;
using SoldeFen;
using SA.Notifications;

public class ShopPopup : BasePopup<ShopPopup>, IEnhancedScrollerDelegate
{
	public const string DAILY_TICKET = "towerkings_30days_ticket";
	public const string EVENT_100ROLLS_10GEMS = "towerkings_100_roll_10_gem";

	public const int DAILY_DAYS = 30;
	public const int DAILY_GEM = 3;

	// 3600s == 1hr
	private const long AD_BONUS_GEM_INTERVAL = 60 * 60;

	public EnhancedScroller scroller;
	public EnhancedScrollerCellView prefab;
	public Scrollbar scrollbar;
	public UIShopItem freeCharge;
	public UIShopItem[] itemMoney;
	public Transform tmItems;
	
	private UIShopItem[] items;
	public Text txtGem;
	private ShopData.eType type = ShopData.eType.Gems;
	/// <summary>
	/// Item counts for the first three shop types, filled in Start and read by GetNumberOfCells.
	/// </summary>
	private int[] count = new int[3];
	private int iType;
	/// <summary>
	/// Index i here matches row i of the Gems table, which supplies the gem amount granted on
	/// purchase.
	/// </summary>
	public static string[] ITEMS = new string[] { "towerkings_gem_30", "towerkings_gem_55", "towerkings_gem_120", "towerkings_gem_390", "towerkings_gem_700", "towerkings_gem_1499" };
	public static string[] ITEMS_MONEY = new string[] { "towerkings_money_100000", "towerkings_money_1000000" };
	public static bool IsBuying { get; set; }

	protected override void Start()
	{
		base.Start();

		for (int i = 0; i < 3; i++)
			count[i] = DataManager.Shop.GetCount((ShopData.eType)i);

		// Row 0 of the Top table feeds the free item, and rows 1 and up feed itemMoney in order.
		freeCharge.SetData(0, DataManager.Shop.GetData(ShopData.eType.Top, 0));
		for (int i = 0; i < itemMoney.Length; i++)
			itemMoney[i].SetData(i + 1, DataManager.Shop.GetData(ShopData.eType.Top, i + 1));

		UserDataManager.AddIntValueChangedHandler("key_user_gem", (value) => { txtGem.text = value.ToString(); });
		txtGem.text = UserData.Current.Gem.ToString();

		items = tmItems.GetComponentsInChildren<UIShopItem>(true);

		BillingManager.Instance.onPurchased += delegate(string item)
		{
			if (item.Equals(DAILY_TICKET))
			{
				// The ticket records today's date and an expiry 30 days on, and resets the ticket
				// login count before GamePanel rechecks it.
				UserData.Current.BoughtTicket30Days = TimeManager.GetDate(TimeManager.CurrentTime, true);
				UserData.Current.BoughtTicket30DaysExpire = TimeManager.AddDate(TimeManager.CurrentTime, true, DAILY_DAYS);
				UserData.Current.Ticket30DaysLogin = 0;
				GamePanel.Instance.Check30Days();
			}
			else if (item.Equals(EVENT_100ROLLS_10GEMS))
			{
				UserData.Current.Rolls += 100;
				UserData.Current.Gem += 10;

				UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("purchase_rolls_gems", 100, 10));
				IgaworksManager.Buy("100Rolls_10Gems_purchase", "");
			}
			else
			{
				// A product id matched by none of these branches grants nothing.
				for (int i = 0; i < ITEMS.Length; i++)
				{
					if (item.Equals(ITEMS[i]))
					{
						int count = DataManager.Shop.GetData(ShopData.eType.Gems, i).count;
						UserData.Current.Gem += count;

						UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("purchase_gems", count));
						IgaworksManager.Buy(string.Format("{0}Gems_purchase", count), "");
						break;
					}
				}
			}
		};

		// 廣告時間按鈕
		itemMoney[0].txtPrice.text = TimeManager.ToString(AD_BONUS_GEM_INTERVAL, TimeManager.TimeFormat.MS);

		int wait = 0;
		SSingleton<TimeManager>.Instance.AddTimerHandler((time) =>
		{
			// 如果沒人正在看廣告，而且廣告沒有載入好，且上一支廣告有播完
			var pvpAdPopupVisible = SSingleton<PVPAdPopup>.Instance.Visible;
			var adMob = SSingleton<AdMob>.Instance;
			var videoLoaded = adMob.IsVideoLoaded;
			var videoLoading = adMob.IsVideoLoading;
			// Starts loading a new video only when the PVP ad popup is hidden, no video is loaded
			// or loading, and the previous one was closed.
			if (!pvpAdPopupVisible && !videoLoaded && !videoLoading && adMob.IsVideoClosed)
			{
				SSingleton<AdMob>.Instance.LoadVideo();
			}
			
			if (SSingleton<TimeManager>.Instance.IsSynced && OneWaySDK.IsReady())
			{
				// Seconds since the last ad bonus; within one hour the button is disabled and
				// shows the remaining time, e.g. 600 seconds elapsed shows 3000 seconds left in MS
				// format.
				var diff = time - UserData.Current.AdBonusGemTime;
				var close = diff <= AD_BONUS_GEM_INTERVAL;

				// Past the hour, the button is updated only while it is still disabled, so the
				// reward text is not rewritten on every tick.
				if (!close && !itemMoney[0].btnBuy.interactable)
				{
					itemMoney[0].btnBuy.interactable = OneWaySDK.IsReady();
					itemMoney[0].txtPrice.text = GoogleDocsLocalization.Instance.Get("get_reward");
				}
				else if (close)
				{
					itemMoney[0].btnBuy.interactable = false;
					itemMoney[0].txtPrice.text = TimeManager.ToString(AD_BONUS_GEM_INTERVAL - (long)Mathf.Max(0, diff), TimeManager.TimeFormat.MS);
				}
			}
			else
			{
				// While time is unsynced or the ad SDK is not ready, each tick appends a dot and
				// every fourth tick resets the text to Loading.
				if (++wait > 3)
				{
					itemMoney[0].txtPrice.text = "Loading";
					wait = 0;
				}
				else
					itemMoney[0].txtPrice.text += ".";
				itemMoney[0].btnBuy.interactable = false;
			}
		});
	}

	public override void Show()
	{
		base.Show();
		for (int i = 0; i < items.Length; i++)
			items[i].SetData(i, DataManager.Shop.GetData(type, i));
	}

	public void Show(ShopData.eType type)
	{
		Show();
		OnBtnTab((int)type);
	}

	public void OnBtnTab(int index)
	{
		iType = index;
		// The tab index is cast directly to the shop type, so tab order must match the enum order.
		type = (ShopData.eType)index;
		for (int i = 0; i < items.Length; i++)
			items[i].SetData(i, DataManager.Shop.GetData(type, i));
	}

	protected override void Close()
	{
		base.Close();

		// Stamps AppData.EventPopup when more than twelve hours (43200 seconds) have passed since
		// the last stamp, rolls are zero and the event popup is not showing.
		if (TimeManager.CurrentTime - AppData.EventPopup > 12 * 3600 && UserData.Current.Rolls == 0 && !EventPopup.Instance.Visible)
		{
			// 打開時間為十二小時候
			AppData.EventPopup = TimeManager.CurrentTime;
		}
	}

	#region EnhancedScroller Callbacks
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return count[iType];
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		// Every cell has a fixed height of 62.
		return 62f;
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		// Views come from the scroller's recycled pool and are refilled from the current type.
		UIShopItem item = scroller.GetCellView(prefab) as UIShopItem;
		item.SetData(dataIndex, DataManager.Shop.GetData(type, dataIndex));

		return item;
	}
	#endregion
}
