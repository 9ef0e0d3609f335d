/*
 * Runs the main board screen of a dice game. It deals 24 tiles from a shuffled type table, moves
 * the player by each dice result, and applies the landed tile's effect to money, rolls, ads, PvP
 * or buildings. Money lives in destScore behind the Score property, which saves it to UserData,
 * throttles server pushes and raises fame and league prompts, while FixedUpdate eases the
 * displayed score toward it. Start wires the dice and player callbacks and registers value-change
 * handlers for rolls, gems and missions. A timer callback regenerates rolls and toggles an ad
 * bonus button, and UpdateLocalPush reschedules Android reminders.
 */
using UnityEngine;
using SA.Common.Pattern;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;
using MVCoverAdverties;
using SoldeFen;
using UnityEngine.SocialPlatforms;

public class GamePanel : BasePanel
{
	private const int START_ROOMS = 2;
	private const int LEVELS = 15;
	/// <summary>
	/// OnTimeChanged compares this against TimeManager time: the free-rolls ad offer may return
	/// once this much time has passed since FreeRollsBonusTime.
	/// </summary>
	private const long AD_BONUS_INTERVAL = 10L;
	private const int AD_BONUS_COUNT = 3;
	/// <summary>
	/// Rolls added per elapsed RollsInterval, used both by regeneration in OnTimeChanged and by the
	/// reminder delay in UpdateLocalPush.
	/// </summary>
	private const int ROLLS_RESTORE = 5;
	/// <summary>
	/// Money cap: when Score reaches it, money wraps to 0 and Fame rises by one.
	/// </summary>
	private const double FAME_LIMIT = 1e+300;
	private const float SCORE_TIME_INTERVAL = 0.5f;
	/// <summary>
	/// Reciprocal of SCORE_TIME_INTERVAL, so FixedUpdate turns the remaining time into a fraction
	/// by multiplying.
	/// </summary>
	private const float SCORE_TIME_INTERVAL_INVERSE = 2f;

	/// <summary>
	/// Must match the length of TYPES and the number of UIRoom children under tmRooms, since Start
	/// and the animations index both with it.
	/// </summary>
	public static int ROOMS = 24;
    /// <summary>
    /// Tile layout before shuffling. OnMoved reads the tens digit as the effect group and the units
    /// digit as the variant. The single 1 has tens digit 0 and is moved to slot 0 as the start
    /// tile. The three 61 and four 62 entries are the building slots.
    /// </summary>
    private static int[] TYPES = new int[]{ 11, 12, 13, 14,
											21, 22, 23, 24,
											31, 32, 33, 34,
											41, 42,  1, 51,
											51, 61, 61, 61,
											62, 62, 62, 62 };
    /// <summary>
    /// Seven entries, one for each 61 or 62 slot in TYPES, which replace those slots in order once
    /// the last building is fully upgraded.
    /// </summary>
    private static int[] LAST_TYPES = new int[]{ 11, 12, 13, 14, 51, 41, 42 };

	/// <summary>
	/// Indexed by league number; entering any league other than 0 requires Score to be at least its
	/// entry.
	/// </summary>
	public static double[] LEAGUE_LIMIT = new double[]{
		0,			// League 1
		100000,		// League 2
		1000000,		// League 3
		10000000	// League 4
	};

	/// <summary>
	/// Indexed by the room type's units digit minus one, then formatted with the visit count in
	/// CheckRoomAchievement.
	/// </summary>
	private static string[] ROOM_ACHIEVEMENTS = new string[]{
		"RealEstate_profits_{0}",
		"Deposit_rising_{0}",
		"Stock_rising_{0}",
		"Tax_refund_{0}"
	};

	#region UI
	public MVBanner obj_mv_banner_;
	public AudioSource bgm;
	public Transform tmRooms;
	protected UIRoom[] rooms;
	public static GamePanel Instance { get; private set; }
	/// <summary>
	/// Working copy of TYPES that is shuffled and written into rooms; index 0 is reserved for the
	/// start tile.
	/// </summary>
	private int[] types = new int[ROOMS];
	/// <summary>
	/// score is the value currently drawn; destScore is the real money it animates toward.
	/// </summary>
	private Double score, destScore;
	private float scoreTime;
	private float lastUpdate;
	private const float UPDATE_INTERVAL = 10f;
	private int lastType;
	private int level = 0;
	public Text txtScore, txtLeague;
	public GameObject listLeague;

	public double Score
	{
		get
		{
			return destScore;
		}

		set
		{
			// A negative total, for example after a large loss tile, is clamped to 0.
			if (value < 0)
				destScore = 0;
			else 
				destScore = value;
			scoreTime = SCORE_TIME_INTERVAL;
			// Example: adding to a balance already near 1e+300 lands at or past the limit, so the
			// balance restarts at 0, Fame goes up by one and the fame popup opens.
			if (destScore >= FAME_LIMIT)
			{
				destScore = 0;
				UserData.Current.Fame++;
				FamePopup.Instance.Show();
			}
			UserData.Current.Money = destScore;
			// Pushes to the server at most once per 10 seconds of game time; changes in between
			// are only written to UserData.
			if (Time.time > lastUpdate + UPDATE_INTERVAL)
			{
				lastUpdate = Time.time;
				UserController.UpdateScore(new pBase(), _ => {});
			}
			// Compares the assigned value with the next league's entry and shows the league hand
			// hint. League 3 is the last index, so no prompt appears from it.
			if (UserData.Current.League < LEAGUE_LIMIT.Length - 1
				&& value >= LEAGUE_LIMIT[UserData.Current.League + 1])
				imgHand[HAND_LEAGUE].SetActive(true);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		rooms = tmRooms.GetComponentsInChildren<UIRoom>();

		// destScore is still 0 here, so the text starts at zero. Start later assigns Score, and
		// FixedUpdate then counts up from score's initial 0 to the saved money.
		txtScore.text = Utils.ToMetricPrefixString(Score, 18);
		txtLeague.text = GoogleDocsLocalization.Instance.Get(string.Format("league_{0:00}", UserData.Current.League));

		destScore = UserData.Current.Money;
	}

	protected override void Start()
	{
		if (UserData.Image != null)
			imgProfile.texture = UserData.Image;

		int subindex = 0;
		// The last entry of BuildingLevel is the current building; together these two flags decide
		// how the building slots are dealt.
		bool lastBuilding = (UserData.Current.BuildingCount == DataManager.Building.GetCount());
		bool lastUpgrade = (UserData.Current.BuildingLevel[UserData.Current.BuildingCount - 1] == BuildingPanel.MAX_LEVEL);
		for (int i = 0; i < ROOMS; i++)
		{
			rooms[i].Index = i;
			// With everything built and maxed, each 61 or 62 slot takes the next LAST_TYPES entry,
			// which uses all seven.
			if(lastBuilding && lastUpgrade)
			{
				if(TYPES[i] == 61 || TYPES[i] == 62)
					types[i] = LAST_TYPES[subindex++];
				else
					types[i] = TYPES[i];
			}
			else
			{
				// With the last building placed but not maxed, build tiles are dealt as upgrade
				// tiles.
				if(lastBuilding && !lastUpgrade && TYPES[i] == 61)
					types[i] = 62;
				else
					types[i] = TYPES[i];
			}
		}
		StartCoroutine(StartAnimation(true));

		UIDice.Instance.SetOnDice(OnDice);
		Player.Instance.AddOnMoved(OnMoved);

		barRolls.maxValue = UserData.Current.RollsMax;
		// Keeps the rolls label and bar current. Above the maximum, for example 32 of 30, the
		// status line reads "+EXTRA 2".
		UserDataManager.AddIntValueChangedHandler("key_user_rolls", value =>
		{
			txtRolls.text = string.Format("{0}/{1}", Mathf.Min(value, UserData.Current.RollsMax), UserData.Current.RollsMax);
			barRolls.value = value;
			if (value >= UserData.Current.RollsMax)
			{
				isFull = true;
				txtRollChargeTime.text = (value == UserData.Current.RollsMax) ?
						GoogleDocsLocalization.Instance.Get("rolls_full") : string.Format("+EXTRA {0}", value - UserData.Current.RollsMax);
			}
			else if (isFull)
			{
				// Rolls have just dropped below the maximum, so regeneration counts from now
				// rather than from an old timestamp.
				isFull = false;
				UserData.Current.RollsTime = TimeManager.CurrentTime;
			}
			// Every rolls change reschedules reminders, so their delay reflects the new deficit.
			UpdateLocalPush();
		});

		UserDataManager.AddIntValueChangedHandler("key_user_gem", value => 
		{
			// Shows each upgrade tutorial hand once: the first time gems reach 10 while that
			// upgrade is still at level 0. The tutorial flags prevent repeats.
			if(UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] == 0
				&& value >= 10 && !UserData.Current.Tutorials[UserData.TUTORIAL_CAR_PROFILE])
			{
				UserData.Current.Tutorials[UserData.TUTORIAL_CAR_PROFILE] = true;
				imgHand[HAND_0].SetActive(true);
			}
			else if(UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE] == 0
			        && value >= 10 && !UserData.Current.Tutorials[UserData.TUTORIAL_DICE_BUTTON])
			{
				UserData.Current.Tutorials[UserData.TUTORIAL_DICE_BUTTON] = true;
				imgHand[HAND_1].SetActive(true);
			}

			UserController.UpdateScore(new pBase(), _ => {});
		});

		// Stays disabled until the clock has synced and Check30Days has judged the ticket.
		btn30Days.interactable = false;
		TimeManager.Instance.AfterSync(time => {
			Check30Days();
			OnTimeChanged(time);
		});
		TimeManager.Instance.AddTimerHandler(OnTimeChanged);

		// Assigns Rolls its own value after the rolls handler is registered, so a change
		// notification from the setter can draw the initial rolls display.
		UserData.Current.Rolls = UserData.Current.Rolls;

		#region Mission button
		InitMissionChangeHandler();
		#endregion

		// Starts the count-up from the displayed 0 and runs the setter's league and sync checks on
		// the saved money.
		Score = UserData.Current.Money;

		int diceIndex = UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE];
		// The dice upgrade level picks the sprite; a level past the end of the sprite array hides
		// the image instead.
		if(diceIndex >= GamePanel.Instance.texDice.Length)
		{
			GamePanel.Instance.imgDice.gameObject.SetActive(false);
		}
		else
		{
			GamePanel.Instance.imgDice.sprite = GamePanel.Instance.texDice[diceIndex];
		}

		CheckNotification();
		LoadingPanel.onNotification += CheckNotification;
		
		StartCoroutine(AnimStart());
	}
	
	private IEnumerator AnimStart()
	{
		while(AdMob.Instance.IsBannerBottomLoaded == false)
		{
			yield return new WaitForSeconds(1f);
		}
		AdMob.Instance.ShowBanner();
		Debug.Log("DraraTro: AdMob.HOUSE");
	}
	
	private void OnApplicationPause(bool paused)
	{
		Debug.Log("DraraTro: paused:" + paused);

		if (paused)
		{
			UserController.UpdateScore(new pBase(), null);
			// The empty branch means nothing happens when no popup is open and no ad check is
			// pending. Otherwise, a pending AdPopup check is cleared.
			if (!ShopPopup.Instance.Visible && !MissionPopup.Instance.Visible && !OptionPopup.Instance.Visible
				&& !PVPPanel.Instance.Visible && !PVPAdPopup.Instance.Visible && !AdPopup.Instance.Visible
				&& !AdPopup.Instance.Check && !DailyPopup.Instance.Visible && !BillingManager.Instance.Purchasing)
			{
			}
			else if(AdPopup.Instance.Check)
				AdPopup.Instance.Check = false;
		}
		else
		{
			Debug.Log("DraraTro: ShopPopup.IsBuying:" + ShopPopup.IsBuying);
			Debug.Log("DraraTro: AdMob.Instance.LastTime:" + AdMob.Instance.LastTime + 1f);
			Debug.Log("DraraTro: Time.time:" + Time.time);
			Debug.Log("DraraTro: AdMob.Instance.IsVideoClosed:" + AdMob.Instance.IsVideoClosed);
			Debug.Log("DraraTro: lastPaused + 60 < TimeManager.Now" + (lastPaused + 60 < TimeManager.Now));
			Debug.Log("DraraTro:" + (lastPaused + 60) + "//" + TimeManager.Now);

			// Returning from a purchase must not trigger an interstitial, so the flag is cleared
			// and LastTime is stamped with the current time.
			if (ShopPopup.IsBuying)
			{
				ShopPopup.IsBuying = false;
				AdMob.Instance.LastTime = Time.time;
			}
			else if (AdMob.Instance.LastTime + 1 < Time.time && AdMob.Instance.IsVideoClosed
			    && !ShopPopup.Instance.Visible && !PVPAdPopup.Instance.Visible
			    && lastPaused + 60 < TimeManager.Now)
			{
				// The quit interstitial requires more than 1 second since the last ad, a closed
				// video, no shop or PvP ad popup, and more than 60 units of TimeManager.Now since
				// the previous one.
				Debug.Log("DraraTro: Show AdMob.QUIT");
				AdMob.Instance.ShowInterstitial(AdMob.QUIT, null);
				AppData.LastQuit = TimeManager.CurrentTime;
				lastPaused = TimeManager.Now;
			}
			AndroidNotificationManager.Instance.HideAllNotifications();
		}
	}

	public void Check30Days()
	{
		int daysLeft = 0;
		// Dates are ints in yyyyMMdd form, which is why they are parsed back below with that exact
		// pattern.
		int day = TimeManager.GetDate(TimeManager.CurrentTime, true);
		if (UserData.Current.BoughtTicket30Days > 0 && day < UserData.Current.BoughtTicket30DaysExpire)
		{
			// Ticket30DaysLogin records the day already rewarded, so the 3 gems are granted once
			// per day however often this runs.
			if (UserData.Current.Ticket30DaysLogin != day)
			{
				UserData.Current.Ticket30DaysLogin = day;
				UserData.Current.Gem += 3;
				UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("message_30days_title")
					, GoogleDocsLocalization.Instance.Format("get_gems", 3));
			}
			DateTime d1 = DateTime.ParseExact(day.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
			DateTime d2 = DateTime.ParseExact(UserData.Current.BoughtTicket30DaysExpire.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
			// Example: with expiry three days after today the span is 3, so daysLeft is 2. On the
			// day before expiry it is 0, and the button shows EVENT.
			daysLeft = (int)(d2 - d1).TotalDays - 1;
		}

		if (daysLeft > 0)
		{
			txt30Days.text = string.Format("D -{0}", daysLeft);
			btn30Days.interactable = false;
		}
		else
		{
			btn30Days.interactable = true;
			txt30Days.text = "EVENT";
		}
	}

	/// <summary>
	/// Each watched value change rechecks its matching mission to update the notification dot.
	/// </summary>
	private void InitMissionChangeHandler()
	{
		#region PVP
		UserDataManager.AddIntValueChangedHandler("key_user_pvp", value => 
		{
			CheckQuest((int)eMission.PVP);
		});
		#endregion

		#region Building
		UserDataManager.AddIntValueChangedHandler("key_user_building_count", value => 
		{
			CheckQuest((int)eMission.Building);
		});
		#endregion

		#region Upgrade Dice
		UserDataManager.AddIntValueChangedHandler(UserData.Current.UpgradeLevel.GetKey(UserData.UPGRADE_DICE), value => 
		{
			CheckQuest((int)eMission.UpgradeDice);
		});
		#endregion

		#region Capacity
		UserDataManager.AddIntValueChangedHandler(UserData.Current.UpgradeLevel.GetKey(UserData.UPGRADE_PLAYER), value => 
		{
			CheckQuest((int)eMission.Capacity);
		});
		#endregion

		#region Share
		UserDataManager.AddIntValueChangedHandler("key_share", value =>
		{
			CheckQuest((int)eMission.Share);
		});
		#endregion

		#region Review
		UserDataManager.AddIntValueChangedHandler("key_review", value => 
		{
			CheckQuest((int)eMission.GoogleStore);
		});
		#endregion

		#region Archive
		// The four per-type room counters in Mission can complete any mission, so their changes
		// recheck all of them.
		for (int i = 0; i < 4; i++)
		{
			UserDataManager.AddIntValueChangedHandler(UserData.Current.Mission.GetKey(i), value => 
			{
				CheckQuest(-1);
			});
		}

		// Sets the initial dot state before any value changes.
		CheckQuest(-1);
		#endregion
	}

	/// <summary>
	/// -1 checks every mission; any other value checks only that mission index.
	/// </summary>
	public void CheckQuest(int index)
	{
		imgMisstionNoti.SetActive((index == -1)?
			MissionPopup.Instance.CheckAll() : MissionPopup.Instance.Check(index));
	}

	private void OnTimeChanged(long time)
	{
		long interval = time - UserData.Current.RollsTime;
		// Adds ROLLS_RESTORE for each full interval elapsed. Example: RollsInterval 300, 10 of 30
		// rolls, 700 elapsed. Two passes give 20 rolls and leave 100, and RollsTime is set 100
		// before now, so the label shows 200 left.
		while (UserData.Current.Rolls < UserData.Current.RollsMax && interval >= UserData.Current.RollsInterval)
		{
			UserData.Current.Rolls += ROLLS_RESTORE;
			interval -= UserData.Current.RollsInterval;
			// Backdating by the leftover keeps partial progress toward the next refill.
			UserData.Current.RollsTime = TimeManager.CurrentTime - interval;
			if (UserData.Current.Rolls > UserData.Current.RollsMax)
				UserData.Current.Rolls = UserData.Current.RollsMax;
		}
		if (UserData.Current.Rolls < UserData.Current.RollsMax)
			txtRollChargeTime.text = GoogleDocsLocalization.Instance.Format("rolls_charge",
					TimeManager.ToString(UserData.Current.RollsInterval - interval, TimeManager.TimeFormat.MS));

		if (!btnAdBonus.gameObject.activeInHierarchy)
		{
			// The free-rolls offer needs zero rolls, enough time since FreeRollsBonusTime and no
			// video playing. A video that is not yet loaded is requested and offered on a later
			// tick.
			if (time >= UserData.Current.FreeRollsBonusTime + AD_BONUS_INTERVAL && !AdMob.Instance.InterstitialIsOpened(AdMob.VIDEO) && UserData.Current.Rolls == 0)
			{
				if (AdMob.Instance.InterstitialIsLoaded(AdMob.VIDEO))
				{
					// A count of 0 starts a new batch of three claims before OnBtnAdBonus restarts
					// the cooldown.
					if (UserData.Current.FreeRollsBonusCount == 0)
						UserData.Current.FreeRollsBonusCount = AD_BONUS_COUNT;
					btnAdBonus.gameObject.SetActive(true);
					btnAdBonus.image.sprite = texAdBonus[0];
					typeAdBonus = AdPopup.eType.Rolls;
				}
				else
					AdMob.Instance.LoadInterstitial(AdMob.VIDEO);
			}
			else if (!TutorialPopup.Instance.IsTutorial && Score < AD_BONUS_MONEY_LIMIT)
			{
				// Otherwise, a player below 1000 money outside the tutorial is offered a money
				// bonus.
				btnAdBonus.gameObject.SetActive(true);
				btnAdBonus.image.sprite = texAdBonus[1];
				typeAdBonus = AdPopup.eType.Money;
			}
		}
		else if ((typeAdBonus == AdPopup.eType.Money && Score >= AD_BONUS_MONEY_LIMIT)
			|| (typeAdBonus == AdPopup.eType.Rolls && (UserData.Current.Rolls > 0 || !AdMob.Instance.InterstitialIsLoaded(AdMob.VIDEO))))
			btnAdBonus.gameObject.SetActive(false);
	}

	public void Replace(bool shuffle)
	{
		StartCoroutine(StartAnimation(false, shuffle));
	}

	protected void FixedUpdate()
	{
		// Eases the shown score toward Score over 0.5 s. Each step moves 1 - 2×scoreTime of the
		// remaining gap: with a 0.02 s step the first move covers 4%, and the fraction reaches 1
		// as scoreTime reaches 0.
		if(scoreTime > 0)
		{
			scoreTime -= Time.fixedDeltaTime;
			if(score < Score)
			{
				double diff = Score - score;
				score = score + diff * (1 - scoreTime * SCORE_TIME_INTERVAL_INVERSE);
				
				// Once scoreTime goes negative the fraction exceeds 1 and overshoots, so the value
				// is clamped to the target and the animation ends.
				if(score > Score)
				{
					score = Score;
					scoreTime = 0;
				}
			}
			else if(score > Score)
			{
				double diff = Score - score;
				score = score + diff * (1 - scoreTime * SCORE_TIME_INTERVAL_INVERSE);
				
				if(score < Score)
				{
					score = Score;
					scoreTime = 0;
				}
			}
			else 
				scoreTime = 0;
			
			txtScore.text = Utils.ToMetricPrefixString(score, 18);
		}
	}

	private IEnumerator StartAnimation(bool first, bool shuffle = true)
	{
		float duration = 0.05f;

		// Shuffling can move tile 1 anywhere, so the following loop swaps it back into slot 0.
		if(shuffle)
			Utils.RandomizeBuiltinArray<int>(types);

		// Stops at once if slot 0 already holds 1; otherwise the first slot holding 1 trades types
		// with slot 0.
		for (int i = 1; i < ROOMS; i++)
		{
			if (types[0] == 1)
				break;

			if (types[i] == 1)
			{
				types[i] = types[0];
				types[0] = 1;
				break;
			}
		}

		// A redeal flips all tiles down, waits 0.5 s, then reveals them all at once.
		if (!first)
		{
			for (int i = 0; i < ROOMS; i++)
			{
				rooms[i].Turn(false);
			}

			yield return new WaitForSeconds(0.5f);

			for (int i = 0; i < ROOMS; i++)
			{
				rooms[i].Type = types[i];
				rooms[i].Turn(true);
			}
		}
		else
		{
			// The first deal reveals tiles one by one, 0.05 s apart (about 1.2 s for 24 tiles),
			// then places the player on the start tile.
			for (int i = 0; i < ROOMS; i++)
			{
				rooms[i].Type = types[i];
				rooms[i].Turn(true);
				yield return new WaitForSeconds(duration);
			}
			Player.Instance.Init(rooms[0]);
		}
	}

	public void RefreshRooms()
	{
		StartCoroutine(AnimRefreshRooms());
	}

	private IEnumerator AnimRefreshRooms()
	{
		for (int i = 0; i < ROOMS; i++)
		{
			rooms[i].Turn(false);
		}

		yield return new WaitForSeconds(0.5f);

		for (int i = 0; i < ROOMS; i++)
		{
			rooms[i].Type = types[i];
			rooms[i].Turn(true);
		}
	}

	public void OnDice(int dice)
	{
		Player.Instance.Move(rooms, dice);
	}

	public Image imgDice;
	public Sprite[] texDice;


	/// <summary>
	/// Reports a retention event only at visit counts 5, 100, 300, 500 and 1000 for the given tile
	/// index.
	/// </summary>
	private void CheckRoomAchievement(int type, int count)
	{
		switch (count)
		{
		case 5:
		case 100:
		case 300:
		case 500:
		case 1000:
			IgaworksManager.Retention(string.Format(ROOM_ACHIEVEMENTS[type], count), string.Empty);
			break;
		}
	}

	protected void OnMoved(UIRoom room)
	{
		// The tens digit chooses the effect; 0, the start tile, triggers a redeal below.
		int type = room.Type / 10;
		lastType = type;
		double incScore = 0;
		switch (type)
		{
		case 1:
			// Group 1 adds a fixed amount; the units digit minus one picks a visit counter that
			// group 2 shares.
			incScore = room.Value;
			Score += incScore;
			UIMessage.Instance.Show(
					GoogleDocsLocalization.Instance.Get(string.Format("message_room_{0:00}", room.Type)),
					string.Format(GoogleDocsLocalization.Instance.Get("message_money_increase"), Utils.ToMetricPrefixString(incScore, 18)));
			UserData.Current.Mission[room.Type % 10 - 1]++;
			CheckRoomAchievement(room.Type % 10 - 1, UserData.Current.Mission[room.Type % 10 - 1]);
			break;
		case 2:
			// Group 2 pays a share of current money. Example: Value 0.1 with Score 5000 adds 500.
			incScore = Score * room.Value;
			Score += incScore;
			UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get(string.Format("message_room_{0:00}", room.Type)),
					string.Format(GoogleDocsLocalization.Instance.Get("message_money_increase"), Utils.ToMetricPrefixString(incScore, 18)));
			UserData.Current.Mission[room.Type % 10 - 1]++;
			CheckRoomAchievement(room.Type % 10 - 1, UserData.Current.Mission[room.Type % 10 - 1]);
			break;
		case 3:
			incScore = room.Value;
			// Group 3 deducts a fixed amount, and the setter clamps the result at 0.
			Score -= incScore;
			UIMessage.Instance.Show(
					GoogleDocsLocalization.Instance.Get(string.Format("message_room_{0:00}", room.Type)),
					string.Format(GoogleDocsLocalization.Instance.Get("message_money_decrease"), Utils.ToMetricPrefixString(incScore, 18)));

			break;
		case 4:
			// Units digit 1 grants 2 rolls; 2 and 3 open ad popups for rolls or gems.
			switch (room.Type % 10)
			{
			case 1:
				UserData.Current.Rolls += 2;
				UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("room_roll_bonus", 2));
				break;
			case 2:
				AdPopup.Instance.Show(AdPopup.eType.Rolls5);
				break;
			case 3:
				AdPopup.Instance.Show(AdPopup.eType.Gem);
				break;
			}
			break;
		case 5:
			// With no money, PvP is refused and type becomes 1, so auto-roll continues instead of
			// pausing as it does on a PvP tile.
			if (Score > 0)
			{
				if (!TutorialPopup.Instance.IsTutorial)
					PVPPanel.Instance.Show();
			}
			else
			{
				UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_money"));
				type = 1;
			}
			break;
		case 6:
			if (room.Type % 10 == 1)
				BuildingPanel.Instance.Build();
			else if (room.Type % 10 == 2)
				BuildingPanel.Instance.Upgrade();
			break;
		}

		UIDice.Instance.ShowDice();

		// Auto-roll waits while the building panel is open and after a PvP tile.
		if (!BuildingPanel.Instance.Visible && btnAuto.isOn && type != 5)
			AutoRoll();
		
		// Landing on the start tile reshuffles and redeals the board.
		if (type == 0)
		{
				StartCoroutine(StartAnimation(false));
		}

		MissionPopup.Instance.CheckAchievements();
	}

	public void OnBtnPause()
	{
		if(BuildingPanel.Instance.Visible)
			BuildingPanel.Instance.Hide();
		else if(PVPPanel.Instance.Visible)
			PVPPanel.Instance.Hide();
		else
			ExitPopup.Instance.Show();
	}

	public void OnBtnLeague(int index)
	{
		// League 0 is always allowed; other leagues need Score at or above their limit. Switching
		// redeals the tiles without shuffling.
		if(index > 0 && Score < LEAGUE_LIMIT[index])
			UIMessage.Instance.Show(String.Empty, GoogleDocsLocalization.Instance.Get("message_league_limit"));
		else if(UserData.Current.League != index)
		{
			UserData.Current.League = index;
			txtLeague.text = GoogleDocsLocalization.Instance.Get(string.Format("league_{0:00}", index));
			listLeague.SetActive(false);
			StartCoroutine(StartAnimation(false, false));
		}
	}

	public Toggle btnAuto;
	public void OnBtnAuto(bool isOn)
	{
		// Turning auto on while the dice is idle spends one roll at once; later rolls come from
		// AutoRoll after each move.
		if (isOn && UIDice.Instance.State == UIDice.eDiceState.Idle)
		{
			if (UserData.Current.Rolls > 0)
			{
				UserData.Current.Rolls--;
				UIDice.Instance.Roll();
			}
			else
				UIDice.ShowNotEnoughRolls();
		}
		Instance.imgHand[HAND_2].SetActive(false);
	}

	public void AutoRoll()
	{
		// Rolls only when the toggle is on and no ad, PvP or coupon UI is showing. With no rolls
		// left it switches the toggle off.
		if (btnAuto.isOn && AdMob.Instance.IsVideoClosed && !AdMob.Instance.InterstitialIsOpened()
			&& UIDice.Instance.State == UIDice.eDiceState.Idle
				&& !PVPAdPopup.Instance.Visible
				&& !AdPopup.Instance.Visible && !PVPPanel.Instance.Visible && !CouponPopup.Instance.Visible)
		{
			if (UserData.Current.Rolls > 0)
			{
				UserData.Current.Rolls--;
				UIDice.Instance.Roll();
			}
			else
			{
				btnAuto.isOn = false;
				UIDice.ShowNotEnoughRolls();
			}
		}
	}

	public Slider barRolls;
	public Text txtRolls;
	public Text txtRollChargeTime;
	private bool isFull = false;

	public void OnBtnEvent()
	{
		BillingManager.Instance.Purchase("towerkings_30days_ticket");
	}

	private const float AD_BONUS_MONEY_LIMIT = 1000;
	public Button btnAdBonus;
	public Sprite[] texAdBonus;
	private AdPopup.eType typeAdBonus;

	public void OnBtnAdBonus()
	{
		if (typeAdBonus == AdPopup.eType.Money)
		{
			// The money bonus is 1% of the current league's limit, with a floor of 1000: league 0
			// gives 1000 and league 3 gives 100000.
			long bonusScore = (long)(LEAGUE_LIMIT[UserData.Current.League] * 0.01);
			if(bonusScore < 1000)
				bonusScore = 1000;
			Instance.Score += bonusScore;
			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("message_money_increase", Utils.ToMetricPrefixString(bonusScore, 18)));
			PVPPanel.Instance.particle.Play();
		}
		else
		{
			AdPopup.Instance.Show(typeAdBonus);
			// Each claimed free-rolls ad uses one of the batch; the last claim stamps
			// FreeRollsBonusTime, which starts the cooldown checked in OnTimeChanged.
			if (typeAdBonus == AdPopup.eType.Rolls)
				if(--UserData.Current.FreeRollsBonusCount <= 0)
					UserData.Current.FreeRollsBonusTime = TimeManager.CurrentTime;
		}
		btnAdBonus.gameObject.SetActive(false);
	}

	public GameObject imgMisstionNoti;

	public void OnBtnPromotion()
	{
		Application.OpenURL("http://promo.example/game");
		UserData.Current.Mission[(int)eQuest.DOGGYPOP]++;
		IgaworksManager.FirstTimeExperience("DoggyPop", string.Empty);
		IgaworksManager.Retention("DoggyPop", string.Empty);
	}

	public RawImage imgProfile;

	public const int HAND_0 = 0;
	public const int HAND_1 = 1;
	public const int HAND_2 = 2;
	public const int HAND_LEAGUE = 3;
	public GameObject[] imgHand;

	public Button btn30Days;
	public Text txt30Days;
	#endregion

	/// <summary>
	/// TimeManager.Now at the last quit interstitial, compared with a 60-unit gap on resume.
	/// </summary>
	private int lastPaused = 0;

	#region LocalPush

	public void UpdateLocalPush()
	{
		// Cancels all reminders first so they never stack; nothing is rescheduled when push is off
		// or time is unsynced.
		AndroidNotificationManager.Instance.CancelAllLocalNotifications();
		if (!UserData.Current.PushMessage || !TimeManager.Instance.IsSynced)
			return;

		// Schedules only when more than ROLLS_RESTORE short. The delay is whole refills times the
		// interval: with 30 max and 12 rolls, 18/5 = 3, so 3 × RollsInterval.
		if (UserData.Current.RollsMax - UserData.Current.Rolls > ROLLS_RESTORE)
		{
			UserData.Current.PushIdRolls = AndroidNotificationManager.Instance.ScheduleLocalNotification(
				GoogleDocsLocalization.Instance.Get("local_push_title")
				, GoogleDocsLocalization.Instance.Get("local_push_rolls_desc")
				, (UserData.Current.RollsMax - UserData.Current.Rolls) / ROLLS_RESTORE * UserData.Current.RollsInterval
			);
		}

		// The daily reminder fires 86400 seconds after DailyTime; once a full day has passed, none
		// is set.
		long interval = TimeManager.CurrentTime - UserData.Current.DailyTime;
		if(interval < 86400L)
		{
			AndroidNotificationManager.Instance.ScheduleLocalNotification(
				GoogleDocsLocalization.Instance.Get("local_push_title")
				, GoogleDocsLocalization.Instance.Get("local_push_daily_desc")
				, (int)(86400L - interval)
			);
		}

	}

	private void CheckNotification()
	{
		// Reads optional gem and roll amounts from a pending notification; a missing or unparsable
		// value counts as 0.
		if(AppData.notification != null)
		{
			int gem = 0;
			if(AppData.notification.ContainsKey("gem"))
				int.TryParse(AppData.notification["gem"].ToString(), out gem);
			int roll = 0;
			if(AppData.notification.ContainsKey("roll"))
				int.TryParse(AppData.notification["roll"].ToString(), out roll);
			if(gem > 0 && roll > 0)
				MessagePopup.Show(GoogleDocsLocalization.Instance.Format("get_rolls_gems", roll, gem));
			else if(gem > 0)
				MessagePopup.Show(GoogleDocsLocalization.Instance.Format("get_gems", gem));
			else if(roll > 0)
				MessagePopup.Show(GoogleDocsLocalization.Instance.Format("get_rolls", roll));
			UserData.Current.Gem += gem;
			UserData.Current.Rolls += roll;
		}
		// Cleared after use so the same reward is not granted twice.
		AppData.notification = null;
	}
	#endregion

	#region Building
	public void CheckBuilding()
	{
		StartCoroutine(AnimCheckBuilding());
	}

	/// <summary>
	/// Retypes only the tiles affected by a building change, flipping some down, then waits 0.5 s
	/// and reveals them.
	/// </summary>
	private IEnumerator AnimCheckBuilding()
	{
		bool lastBuilding = (UserData.Current.BuildingCount == DataManager.Building.GetCount());
		bool lastUpgrade = (UserData.Current.BuildingLevel[UserData.Current.BuildingCount - 1] == BuildingPanel.MAX_LEVEL);
		List<UIRoom> listRooms = new List<UIRoom>();
		for(int i = 0; i < ROOMS; i++)
		{
			// Before the last building, a 62 slot currently shown as 61 returns to its original
			// type.
			if(!lastBuilding && !lastUpgrade && UserData.Current.BuildingCount > 0 && rooms[i].Type == 61 && rooms[i].OrigType == 62)
			{
				rooms[i].Turn(false);
				listRooms.Add(rooms[i]);
			}
			else if(lastBuilding && !lastUpgrade && rooms[i].Type == 61)
			{
				// When the last building is placed but not maxed, build tiles become upgrade tiles
				// without being flipped down first.
				listRooms.Add(rooms[i]);
			}
			else if(lastBuilding && lastUpgrade)
			{
				// When everything is maxed, every building tile is replaced by LAST_TYPES in
				// collection order.
				if(rooms[i].Type == 61 || rooms[i].Type == 62)
				{
					rooms[i].Turn(false);
					listRooms.Add(rooms[i]);
				}
			}
		}
		
		int count = listRooms.Count;
		if(count == 0)
			yield break;

		yield return new WaitForSeconds(0.5f);

		for(int i = 0; i < count; i++)
		{
			UIRoom room = listRooms[i];
			if(lastBuilding && lastUpgrade)
			{
				room.Type = LAST_TYPES[i];
			}
			else
			{
				if(lastBuilding && !lastUpgrade)
					room.Type = 62;
				else
					room.Type = room.OrigType;
			}
			// Kept in the layout, so a later redraw shows the converted tile.
			types[room.Index] = room.OrigType;

			room.Turn(true);
		}
	}
	#endregion
}
