/*
 * Runs a wager against the player's score: Show sets the bet to a tenth of the score, the player
 * may raise it to an all-in once per cooldown, then picks one of two safes and a draw against the
 * saved win rate decides. The result shows for three seconds before the panel hides and automatic
 * rolling resumes. A win is followed by an ad; a loss that empties the score or was all-in opens
 * the ad popup. A timer handler from Start keeps the all-in countdown and button current.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using SoldeFen;

public class PVPPanel : SSingleton<PVPPanel>
{
	/// <summary>
	/// Cooldown in seconds between all-ins: 180, three minutes.
	/// </summary>
	private const long ALLIN_INTERVAL = 60 * 3;

	private RectTransform rtm;
	public Sprite[] texSafe;
	public Sprite[] texResult;

	public GameObject select;
	private Button[] buttons;
	public GameObject result;

	public Image imgSafe;
	public Image imgResult;

	public Text txtName;
	public Text txtMoney;
	public Text txtResult;

	public Button btnClose;
	public Button btnAllIn;
	public Text txtAllIn;

	public Text txtBet;

	public CanvasGroup safes;
	public Image[] imgSafes;

	public ParticleSystem particle;

	private int userCount;
	private float spinTime;
	private pRanking[] users = new pRanking[10];
	private pRanking enemy;

	private double bet;

	private int selection;
	private bool allin;

	public bool Visible { get; private set; }

	private void Awake()
	{
		SSingleton<PVPPanel>._instance = this;
		rtm = transform as RectTransform;
		// The two choice buttons, indexed 0 and 1; for either index i, (i + 1) % 2 is the other.
		buttons = select.GetComponentsInChildren<Button>();
		rtm.anchoredPosition = Vector2.zero;
	}

	private void Start()
	{
		Hide();

		SSingleton<TimeManager>.Instance.AddTimerHandler((time) =>
			{
				// All-in is re-enabled only while the safes can still be picked and no all-in is
				// placed; during cooldown the label shows the time left, e.g. 80 seconds when the
				// last all-in was 100 seconds ago.
				if(time > UserData.Current.PVPAllInTime + ALLIN_INTERVAL)
				{
					txtAllIn.text = "All";
					if(safes.interactable && !allin)
						btnAllIn.interactable = true;
				}
				else
				{
					txtAllIn.text = TimeManager.ToString(UserData.Current.PVPAllInTime + ALLIN_INTERVAL - time, TimeManager.TimeFormat.MS);
					btnAllIn.interactable = false;
				}
			});
	}

	public void Show()
	{
		Visible = true;

		gameObject.SetActive(true);

		select.SetActive(false);
		result.SetActive(false);

		buttons[0].interactable = buttons[1].interactable = true;
		buttons[0].gameObject.SetActive(true);
		buttons[1].gameObject.SetActive(true);

		imgSafe.sprite = imgSafes[1].sprite = imgSafes[0].sprite = texSafe[0];

		// Rounded up: a score of 12,345 gives a bet of 1,235.
		bet = System.Math.Ceiling(GamePanel.Instance.Score / 10);

		safes.interactable = true;
		btnClose.interactable = true;

		txtBet.text = bet.ToMetricPrefixString(18);

		allin = false;

		particle.Stop();

		// Preloads a video, since a loss can lead to the ad popup.
		if(!AdMob.Instance.IsVideoLoaded && !AdMob.Instance.IsVideoLoading)
			AdMob.Instance.LoadVideo();
	}

	public void Hide()
	{
		Visible = false;

		gameObject.SetActive(false);

		GamePanel.Instance.AutoRoll();
	}

	public void OnBtnDice(int index)
	{
		btnAllIn.interactable = btnClose.interactable = buttons[0].interactable = buttons[1].interactable = false;
		buttons[(index + 1) % 2].gameObject.SetActive(false);
		UIDice.Instance.Roll();

		selection = index;

		UserData.Current.PVPTotal++;
	}

	private System.Collections.IEnumerator AnimAds(bool win)
	{
		yield return new WaitForSeconds(2f);

		// Wins show a battle interstitial; losses open the ad popup with the lost bet.
		if (win)
			AdMob.Instance.ShowInterstitial(AdMob.BATTLE);
		else
			SSingleton<PVPAdPopup>.Instance.Show(bet);
	}

	private System.Collections.IEnumerator AnimHide()
	{
		yield return new WaitForSeconds(3f);

		if (Visible)
			Hide();
	}

	public void OnBtnAllIn()
	{
		double total = UserData.Current.Money;

		MessagePopup.Show(GoogleDocsLocalization.Instance.Format("message_allin", SoldeFen.Utils.ToMetricPrefixString(total)),
			MessagePopup.eButtonStyle.OKCancel, () =>
			{
				btnAllIn.interactable = false;
				// Confirming replaces the bet with the whole balance and starts the cooldown from
				// now.
				bet = total;
				txtBet.text = SoldeFen.Utils.ToMetricPrefixString(total);
				allin = true;

				UserData.Current.PVPAllInTime = TimeManager.CurrentTime;
			});
	}

	public void OnBtnSelect(int index)
	{
		btnAllIn.interactable = btnClose.interactable = buttons[0].interactable = buttons[1].interactable = false;

		selection = index;
		UserData.Current.PVPTotal++;

		// Close is turned back on right after everything was disabled, so it is the one control
		// usable while the result shows.
		btnClose.interactable = true;
		safes.interactable = false;
		result.SetActive(true);

		// Random.value lies between 0 and 1, so a rate of 0.3 wins about three times in ten.
		bool win = UnityEngine.Random.value < UserData.Current.PVPRate;
		imgResult.sprite = texResult[win ? 0 : 1];
		imgResult.SetNativeSize();
		txtResult.text = GoogleDocsLocalization.Instance.Format(win ? "pvp_result_win" : "pvp_result_lose",
			SoldeFen.Utils.ToMetricPrefixString(bet));

		if (win)
		{
			UserData.Current.PVPWin++;
			GamePanel.Instance.Score += bet;
			imgSafes[index].sprite = texSafe[1];
			imgSafes[(index + 1) % 2].sprite = texSafe[2];
			particle.Play();

			SoundManager.Instance.Play("coin");
			SoundManager.Instance.Play("pvp_win");
			StartCoroutine(AnimAds(true));

			switch(UserData.Current.PVPWin)
			{
			case 5:
			case 30:
			case 50:
			case 100:
			case 300:
				IgaworksManager.Retention("Battle_win_" + UserData.Current.PVPWin, string.Empty);
				break;
			}
		}	
		else
		{
			GamePanel.Instance.Score -= bet;
			
			SoundManager.Instance.Play("pvp_lose");
			imgSafes[(index + 1) % 2].sprite = texSafe[1];
			imgSafes[index].sprite = texSafe[2];

			if(GamePanel.Instance.Score == 0 || allin)
				StartCoroutine(AnimAds(false));
		}

		// Hides after three seconds unless the panel was closed first.
		StartCoroutine(AnimHide());
	}
}
