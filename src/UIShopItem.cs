/*
 * Scroller cell for one shop entry, laid out and bought according to its ShopData type. Gems
 * entries are store purchases priced through BillingManager, and Rolls entries trade gems for
 * rolls. Top entries split by index: index 1 is a rewarded ad worth one gem, index 4 is a battle
 * rate upgrade, other indexes trade gems for money, and index 0 has no setup or purchase action.
 * Purchases change UserData directly and report through UIMessage and IgaworksManager.
 */
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;
using EnhancedUI;

public class UIShopItem : EnhancedScrollerCellView
{
    public Image imgBackground;
    public Image imgIcon;
    public Text txtDesc;
    public Text txtPrice;
    public Image imgGem;

    public Button btnBuy;

    private ShopData.Data data;
    
    public void SetData(int dataIndex, ShopData.Data data)
    {
        this.data = data;
        txtDesc.text = data.desc;

        switch (data.type)
        {
            case ShopData.eType.Gems:
                // Store prices come from BillingManager as text, keyed by ShopPopup.ITEMS at this
                // row.
                txtPrice.text = BillingManager.Instance.Price(ShopPopup.ITEMS[dataIndex]);
                imgGem.gameObject.SetActive(false);
                imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];
                break;
            case ShopData.eType.Rolls:
                txtPrice.text = data.price.ToString("N0");
                imgGem.gameObject.SetActive(true);
                imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];
                break;
            case ShopData.eType.Top:
				if (dataIndex == 0)
				{
				}
				else if(dataIndex == 1)
				{
				    imgGem.gameObject.SetActive(false);
                    // The ad entry shows no gem icon and starts with its button disabled.
                    btnBuy.interactable = false;
				}
                else if(dataIndex == 4)
                {
                    // The upgrade button is hidden once PVPRate reaches 0.9.
                    btnBuy.gameObject.SetActive(UserData.Current.PVPRate < 0.9f);
                    txtPrice.text = data.price.ToString("N0");
                }
                else
                {
                    txtPrice.text = data.price.ToString("N0");
                    imgGem.gameObject.SetActive(true);
                }
                imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];
                break;
        }
        
        imgIcon.sprite = data.image;
    }

    public void OnBtnBuy()
    {
        switch(data.type)
        {
            case ShopData.eType.Gems:
                // Marks a purchase as in progress and stamps AdMob.LastTime with the current time
                // before the store flow starts.
                ShopPopup.IsBuying = true;
                AdMob.Instance.LastTime = Time.time;
                BillingManager.Instance.Purchase(ShopPopup.ITEMS[data.index]);
                break;
            case ShopData.eType.Rolls:
                // Gems are spent only when the balance covers the price; otherwise only a message
                // is shown.
                if(data.price <= UserData.Current.Gem)
                {
                    UserData.Current.Gem -= data.price;
                    UserData.Current.Rolls += data.count;
                    // The roll change is sent to the server with UpdateScore.
                    UserController.UpdateScore(new pBase(), (BaseProtocol res) => { });
                    UIMessage.Instance.Show(string.Empty, 
                        GoogleDocsLocalization.Instance.Format("purchase_rolls", data.count),
                        UIMessage.eIcon.None);
                    IgaworksManager.Retention(string.Format("Buy_rolls_{0}", data.count), string.Empty);
                    IgaworksManager.FirstTimeExperience("Buy_rolls_1", string.Empty);
                }
                else
                    UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gem"), UIMessage.eIcon.None);
                break;
            case ShopData.eType.Top:
                if(data.index == 0)
                {
                }
                else if (data.index == 1)
                {
                    // The reward is granted only when the ad callback reports the COMPLETED state.
                    OneWayManager.ShowAds((string _placement, string _state) =>
                    {
                        if(_state == "COMPLETED")
                            OnFinishedRewardAds();
                    });
                    // Disabled right after the ad is requested, whatever the result.
                    btnBuy.interactable = false;
                }
                else if(data.index == 4)
                {
                    if (data.price <= UserData.Current.Gem)
                    {
                        UserData.Current.Gem -= data.price;
                        // Each purchase raises the rate by 0.05; the text then shows the new rate
                        // and the next one, or the max text once the rate is at 0.9 or more.
                        UserData.Current.PVPRate += 0.05f;
                        data.desc = UserData.Current.PVPRate >= 0.9f ?
                            GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade_max", UserData.Current.PVPRate) :
                            GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade", UserData.Current.PVPRate, UserData.Current.PVPRate + 0.05f);
                        txtDesc.text = data.desc;
                        // The price doubles per step above 0.5: a rate of 0.6 gives an exponent of
                        // about 2 and a price of 10 × 4 = 40, and the int cast truncates the
                        // power.
                        data.price = 10 * (int)Mathf.Pow(2.0f, (UserData.Current.PVPRate - 0.5f) / 0.05f);
                        txtPrice.text = data.price.ToString();
                        btnBuy.gameObject.SetActive(UserData.Current.PVPRate < 0.9f);
                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("message_upgrade_complete"), UIMessage.eIcon.None);
                        IgaworksManager.Retention("Buy_battle_rate", string.Empty);
                        IgaworksManager.FirstTimeExperience("Buy_battle_rate_1", string.Empty);
                    }
                    else
                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gem"), UIMessage.eIcon.None);
				}
                else
                {
                    if (data.price <= UserData.Current.Gem)
                    {
                        UserData.Current.Gem -= data.price;
                        // Money packs add data.count to the game score.
                        GamePanel.Instance.Score += data.count;
                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("purchase_money", data.count), UIMessage.eIcon.None);
                        PVPPanel.Instance.particle.Play();
                        
                        IgaworksManager.Retention(string.Format("Buy_{0:N0}cash", data.count), string.Empty);
                        IgaworksManager.FirstTimeExperience("Buy_cash_1", string.Empty);
                    }
                    else
                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gem"), UIMessage.eIcon.None);
                }
                break;
        }
    }

    private void OnFinishedRewardAds()
    {
        UserData.Current.Gem++;
        // Stamped now, and again after the next time sync so that it holds the synced time.
        UserData.Current.AdBonusGemTime = TimeManager.CurrentTime;
        TimeManager.Instance.AfterSync((long time) =>
        {
            UserData.Current.AdBonusGemTime = TimeManager.CurrentTime;
		});
        UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"),
                GoogleDocsLocalization.Instance.Format("get_gems", 1), UIMessage.eIcon.None);
        // Counts rewarded ads; events fire only at the 1st, 5th and 10th.
        var count = ++UserData.Current.PvpGemCount;
        switch (count)
        {
            case 1:
                IgaworksManager.FirstTimeExperience(string.Format("AD_R_video_1gem_{0}", count), string.Empty);
                IgaworksManager.Retention(string.Format("AD_R_video_1gem_{0}", count), string.Empty);
                break;
            case 5:
                IgaworksManager.Retention(string.Format("AD_R_video_1gem_{0}", count), string.Empty);
                break;
            case 10:
                IgaworksManager.Retention("AD_R_video_1gem_10over", string.Empty);
                break;
        }
	}

    public void Refresh(int balance)
    {
        // Overwrites the shown price with the given balance.
        txtPrice.text = balance.ToString();
    }
}
