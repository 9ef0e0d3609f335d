/*
 * Offer popup that lets the player recover part or all of an amount passed to Show: a rewarded ad
 * adds half of it to the score, while 5 gems add all of it. For example, with 2000 stored, a
 * completed ad adds 1000, and the gem path costs 5 gems and adds 2000. Update keeps the ad button
 * tied to ad availability except while an ad is playing, and every Close also calls AutoRoll on
 * GamePanel.
 */
using UnityEngine;
using UnityEngine.UI;
using SoldeFen;
using System.Collections;

public class PVPAdPopup : BasePopup<PVPAdPopup>
{
	private const int Price = 5;

	public Text txtPrice;
	public Button btnAd;
	public Text txtGem;
	public GameObject txtNoAds;

	private double money;
	private float timeClose;
	private bool is_ad_playing_ = false;

	protected override void Start()
	{
		base.Start();
		// Keeps the gem label in step with later changes to the stored gem count.
		UserDataManager.AddIntValueChangedHandler("key_user_gem", (value) => { txtGem.text = value.ToString(); });
		txtGem.text = UserData.Current.Gem.ToString();
	}

	public void Show(double money)
	{
		Show();

		this.money = money;
		txtPrice.text = Price.ToString();

		var show_ad = true;
		
		txtNoAds.SetActive(!show_ad);
		btnAd.interactable = show_ad;
	}

	protected override void Update()
	{
		base.Update();
		// Skipped while an ad plays so the button is not re-enabled mid-playback.
		if (!is_ad_playing_)
		{
			var ready_to_show = OneWayManager.Instance.isReadyToShow();
			txtNoAds.SetActive(!ready_to_show);
			btnAd.interactable = ready_to_show;
		}
	}

	public void OnBtnAd()
	{
		btnAd.interactable = false;
		// Set before the ad starts; the callback clears it whatever the outcome.
		is_ad_playing_ = true;
		OneWayManager.ShowAds(delegate(string _placement, string _state)
		{
			is_ad_playing_ = false;
			if (_state == "COMPLETED")
			{
				Debug.Log("TRACE:HI1");
				OnFinishedRewardAds();
				Debug.Log("TRACE:HI2");
				base.Close();
				GamePanel.Instance.AutoRoll();
				Debug.Log("TRACE:HI3");
			}
			else
			{
				// Any state other than COMPLETED grants nothing; the button comes back only if
				// another ad is ready.
				btnAd.interactable = OneWayManager.Instance.isReadyToShow();
			}
		});
	}

	private void OnFinishedRewardAds()
	{
		GamePanel.Instance.Score += money * 0.5;
		Debug.Log("TRACE:HI3-1");
		UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("message_recover_money", Utils.ToMetricPrefixString(money * 0.5f)));

		Debug.Log("TRACE:HI4");
		// Analytics milestones fire on the 1st, 5th and 10th rewarded ad; other counts log
		// nothing.
		if (++UserData.Current.PvpAdCount == 1)
		{
			IgaworksManager.FirstTimeExperience("AD_R_video_half_1", "");
			IgaworksManager.Retention(string.Format("AD_R_video_half_{0}", UserData.Current.PvpAdCount), "");
		}
		else if (UserData.Current.PvpAdCount == 5)
			IgaworksManager.Retention(string.Format("AD_R_video_half_{0}", UserData.Current.PvpAdCount), "");
		else if (UserData.Current.PvpAdCount == 10)
			IgaworksManager.Retention("AD_R_video_half_10over", "");

		Debug.Log("TRACE:HI5");
		StartCoroutine(AnimClose());

		GamePanel.Instance.AutoRoll();
	}

	private IEnumerator AnimClose()
	{
		Debug.Log("AnimClose");
		yield return new WaitForEndOfFrame();
		OnBtnCancel();
	}

	protected override void Close()
	{
		base.Close();
		GamePanel.Instance.AutoRoll();
	}

	public void OnBtnGem()
	{
		// With too few gems nothing is spent; a message appears and the shop opens on the gem tab.
		if (UserData.Current.Gem < Price)
		{
			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gem"));
			ShopPopup.Instance.Show(ShopData.eType.Gems);
		}
		else
		{
			UserData.Current.Gem -= Price;
			GamePanel.Instance.Score += money;
			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("message_recover_money", Utils.ToMetricPrefixString(money)));
			OnBtnCancel();
		}
	}
}
