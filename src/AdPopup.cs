/*
 * Offers a rewarded ad of one of four kinds and pays the reward once the ad finishes. Show picks
 * the message and stores the type and, for money, the amount; OnBtnOK plays a rewarded video for
 * gems or an interstitial for the rest. The reward is granted inside the ad's completion callback
 * from those stored fields, and closing the popup resumes automatic rolling.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using GoogleMobileAds.Api;
using SoldeFen;

public class AdPopup : BasePopup<AdPopup>
{
	/// <summary>
	/// Reward kinds: a random number of rolls, a money sum, exactly five rolls, or one gem.
	/// </summary>
	public enum eType
	{
		Rolls,
		Money,
		Rolls5,
		Gem,
	}

	public Text txtDesc;
	public Button btnAd;

	eType type;
	long money;

	/// <summary>
	/// Set to true when the five-roll reward is granted; nothing in this class sets it back to
	/// false.
	/// </summary>
	public bool Check { get; set; }

	public void Show(eType type)
	{
		if(TutorialPopup.Instance.IsTutorial)
			return;

		btnAd.interactable = true;

		switch(type)
		{
			case eType.Rolls:
				txtDesc.text = GoogleDocsLocalization.Instance.Get("popup_ad_message_roll");
				break;

			case eType.Money:
				// One percent of the current league's limit, at least 1000: a limit of 500,000
				// gives 5,000, while 50,000 gives 500, which is raised to 1000. The amount is kept
				// for the payout.
				money = (long)(GamePanel.LEAGUE_LIMIT[UserData.Current.League] * 0.01); 
				if(money < 1000)
					money = 1000;
				txtDesc.text = GoogleDocsLocalization.Instance.Format("popup_ad_message_money", money);
				break;

			case eType.Rolls5:
				txtDesc.text = GoogleDocsLocalization.Instance.Get("popup_ad_message_5_roll");
				break;

			case eType.Gem:
				txtDesc.text = GoogleDocsLocalization.Instance.Get("popup_ad_message_gem");
				break;
		}

		this.type = type;

		// A gem offer opens only when a rewarded video is already loaded; otherwise a no-ads
		// message shows and the popup stays closed.
		if(this.type == eType.Gem)
		{
			if(AdMob.Instance.IsVideoLoaded)
				Show();
			else
				UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("no_ads_count"));
		}
		else
		{
			Show();
		}
	}

	protected override void Close()
	{
		base.Close();
		GamePanel.Instance.AutoRoll();
	}

	public override void OnBtnOK()
	{
		// Turned off so a second press cannot start another ad; Show turns it back on.
		btnAd.interactable = false;

		if(type == eType.Gem)
		{
			AdMob.Instance.ShowVideo((success) =>
				{
					if(success)
					{
						UserData.Current.Gem++;
						UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("get_gems", 1));
						GamePanel.Instance.btnAdBonus.gameObject.SetActive(false);
					}
				});
		}
		else
		{
			// This callback takes no result, so the reward below is paid whenever it is invoked.
			AdMob.Instance.ShowInterstitial(AdMob.VIDEO, () =>
				{
					OnFinishedInterstitialAds();
				});
		}

		// Runs at once, before the ad ends; the later payout reads only the stored type and money.
		base.OnBtnOK();
	}

	private void OnFinishedInterstitialAds()
	{
		switch(type)
		{
			case eType.Rolls:
				// Range with int bounds excludes the maximum, so this grants 1 to 5 rolls.
				int rolls = UnityEngine.Random.Range(1, 6);
				UserData.Current.Rolls += rolls;
				UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("get_rolls", rolls));
				// Counts 1 to 4 send a numbered first-time event and the fifth sends the 5over
				// one; retention events fire at counts 1, 5 and 10.
				int rollAdCount = ++UserData.Current.RollAdCount;
				if (rollAdCount < 5)
					IgaworksManager.FirstTimeExperience("AD_video_roll_random_" + rollAdCount, string.Empty);
				else if (rollAdCount == 5)
					IgaworksManager.FirstTimeExperience("AD_video_roll_random_5over", string.Empty);
				if (rollAdCount == 1)
					IgaworksManager.Retention("AD_video_roll_random_1", string.Empty);
				else if (rollAdCount == 5)
					IgaworksManager.Retention("AD_video_roll_random_5", string.Empty);
				else if (rollAdCount == 10)
					IgaworksManager.Retention("AD_video_roll_random_10over", string.Empty);
				break;

			case eType.Money:
				GamePanel.Instance.Score += money;
				UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("message_money_increase", SoldeFen.Utils.ToMetricPrefixString(money)));
				PVPPanel.Instance.particle.Play();
				break;

			case eType.Rolls5:
				Check = true;
				UserData.Current.Rolls += 5;
				UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("get_rolls", 5));
				// Same milestone scheme as the random-roll case, with its own counter.
				int roll5AdCount = ++UserData.Current.Roll5AdCount;
				if (roll5AdCount < 5)
					IgaworksManager.FirstTimeExperience("AD_video_5rolls_" + roll5AdCount, string.Empty);
				else if (roll5AdCount == 5)
					IgaworksManager.FirstTimeExperience("AD_video_5rolls_5over", string.Empty);
				if (roll5AdCount == 1)
					IgaworksManager.Retention("AD_video_5rolls_1", string.Empty);
				else if (roll5AdCount == 5)
					IgaworksManager.Retention("AD_video_5rolls_5", string.Empty);
				else if (roll5AdCount == 10)
					IgaworksManager.Retention("AD_video_5rolls_10over", string.Empty);
				break;
		}

		GamePanel.Instance.btnAdBonus.gameObject.SetActive(false);
	}
}
