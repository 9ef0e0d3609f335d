/*
 * Settings popup that mirrors stored user preferences onto its toggles, shows login or logout
 * buttons for the current login type, and passes button presses on to user data, sound,
 * notification, sharing and Google Play services. The three toggles are inverted relative to the
 * stored flags: a toggle that is on means music off, sound muted or push messages off. Leaderboard
 * and achievement buttons act at once when Google Play is connected. Otherwise they connect first
 * and finish the action in a one-shot connection handler. Share and review presses also bump
 * counters in UserData and report analytics events.
 */
using UnityEngine;
using UnityEngine.UI;
using SA.Common.Pattern;
using SA.Notifications;
using SA;

public class OptionPopup : BasePopup<OptionPopup>
{
	public Toggle[] btnToggles;
	public GameObject[] btnLogin;
	public GameObject[] btnLogout;
	public GameObject[] btnGameService;
	public GameObject btnCoupon;
	public RectTransform rtmBox;

	protected override void Start()
	{
		base.Start();
		// Indices are fixed: 0 is music, 1 is sound, 2 is push, and on means disabled, matching
		// the negations in OnBtnBGM, OnBtnSound and OnBtnNotification.
		btnToggles[0].isOn = !UserData.Current.Music;
		btnToggles[1].isOn = SSingleton<SoundManager>.Instance.Mute;
		btnToggles[2].isOn = !UserData.Current.PushMessage;
	}

	public override void Show()
	{
		// Facebook and Google logins hide every login button and show just one of the two logout buttons;
		// none and guest show the login buttons except the second.
		switch (UserData.Current.LoginType)
		{
		case UserData.LOGIN_FACEBOOK:
			for (int i = 0; i < btnLogin.Length; i++)
				btnLogin[i].SetActive(false);
			btnLogout[0].SetActive(false);
			btnLogout[1].SetActive(true);
			break;
		case UserData.LOGIN_GOOGLE:
			for (int i = 0; i < btnLogin.Length; i++)
				btnLogin[i].SetActive(false);
			btnLogout[0].SetActive(true);
			btnLogout[1].SetActive(false);
			break;
		case UserData.LOGIN_NONE:
		case UserData.LOGIN_GUEST:
			for (int i = 0; i < btnLogin.Length; i++)
			{
				btnLogin[i].SetActive(true);
				btnLogout[i].SetActive(false);
			}
			btnLogin[1].SetActive(false);
			break;
		}

		base.Show();
	}

	public void OnBtnBGM(bool isOn)
	{
		// Store the inverse of the toggle, then start or stop the background track so the change
		// is heard at once.
		UserData.Current.Music = !isOn;
		if (UserData.Current.Music)
			GamePanel.Instance.bgm.Play();
		else
			GamePanel.Instance.bgm.Stop();
	}

	public void OnBtnSound(bool isOn)
	{
		SSingleton<SoundManager>.Instance.Mute = isOn;
	}

	public void OnBtnNotification(bool isOn)
	{
		UserData.Current.PushMessage = !isOn;
		// Turning push off resets PushIdRolls to -1 and clears all pending local notifications;
		// turning it on asks GamePanel to reschedule them, and the remote subscription follows the
		// same enabled state.
		if (isOn)
		{
			UserData.Current.PushIdRolls = -1;
			AndroidNotificationManager.Instance.CancelAllLocalNotifications();
		}
		else
		{
			GamePanel.Instance.UpdateLocalPush();
		}

		OneSignal.SetSubscription(!isOn);
	}

	public void OnBtnReview()
	{
		Application.OpenURL("https://www.taptap.com/app/YOUR_APP_ID");
		// Counted on every press, whether or not the page was actually opened.
		UserData.Current.Review++;
		IgaworksManager.Retention("Review", string.Empty);
	}

	public void OnBtnCommunity()
	{
		Application.OpenURL("http://community.example/board");
	}

	public void OnBtnShare()
	{
		// 分享公用接口
		AndroidSocialGate.StartShareIntent("Tower Kings", "我们一起玩 \"Tower Kings\"\nhttps://www.taptap.com/app/YOUR_APP_ID", "");

		// 分享打点
		if (++UserData.Current.Share < 5)
		{
			// With the counter already incremented, presses 1 to 4 each log a numbered retention
			// event, the first also a first-time event; press 5 logs the 5over event and later
			// presses log nothing.
			if (UserData.Current.Share == 1)
				IgaworksManager.FirstTimeExperience("Share_game_1", "");
			IgaworksManager.Retention(string.Format("Share_game_{0}", UserData.Current.Share), "");
		}
		else if (UserData.Current.Share == 5)
			IgaworksManager.Retention("Share_game_5over", "");
	}

	public void OnCouponSubmit(string code)
	{
		MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_coupon_invalid"));
	}

	public void OnBtnLeaderboard()
	{
		if (GooglePlayConnection.Instance.IsConnected)
		{
			GooglePlayManager.Instance.SubmitScoreById("YOUR_LEADERBOARD_ID", UserData.Current.PVPWin);
			GooglePlayManager.Instance.ShowLeaderBoardsUI();
			IgaworksManager.Retention("Leaderboard", string.Empty);
		}
		else
		{
			// Not connected: subscribe a handler that submits and shows the leaderboard once the
			// player connects, then start connecting; the retention event is only sent on the
			// already-connected path.
			GooglePlayConnection.ActionPlayerConnected += OnActionPlayerConnectedLeaderboard;
			GooglePlayConnection.Instance.Connect();
		}
	}

	public void OnBtnAchievement()
	{
		if (GooglePlayConnection.Instance.IsConnected)
		{
			GooglePlayManager.Instance.ShowAchievementsUI();
			IgaworksManager.Retention("Achievement", string.Empty);
		}
		else
		{
			GooglePlayConnection.ActionPlayerConnected += OnActionPlayerConnectedAchievement;
			GooglePlayConnection.Instance.Connect();
		}
	}

	private void OnActionPlayerConnectedLeaderboard()
	{
		// Unsubscribe first so a later connection does not submit again or leave handlers stacked.
		GooglePlayConnection.ActionPlayerConnected -= OnActionPlayerConnectedLeaderboard;
		GooglePlayManager.Instance.SubmitScoreById("YOUR_LEADERBOARD_ID", UserData.Current.PVPWin);
		GooglePlayManager.Instance.ShowLeaderBoardsUI();
	}

	private void OnActionPlayerConnectedAchievement()
	{
		GooglePlayConnection.ActionPlayerConnected -= OnActionPlayerConnectedAchievement;
		GooglePlayManager.Instance.ShowAchievementsUI();
	}

	public void OnBtnGoogleLogin()
	{
		UserData.Current.Login(0);
	}

	public void OnBtnGoogleLogout()
	{
		UserData.Current.Logout();
	}

	public void OnBtnFacebookLogin()
	{
		UserData.Current.Login(1);
	}

	public void OnBtnFacebookLogout()
	{
		UserData.Current.Logout();
	}

	public void OnBtnCoupon()
	{
		CouponPopup.Instance.Show();
	}
}
