using UnityEngine;
using System.Collections.Generic;
using ANMiniJSON;

/// <summary>
/// Player save state. Every property reads or writes UserDataManager on each access, so nothing is
/// held in fields except Friends, PictureURL and the key list.
/// </summary>
public class UserData
{
	#region Instance
	private static UserData current;
	public static UserData Current
	{
		get
		{
			// The instance is built lazily and rebuilt after Clear() sets it to null; the
			// Initialized flag lives in storage, so it survives Clear() unless storage is also
			// reset.
			if(current == null) {
				current = new UserData();
				if(!current.Initialized) {
					current.Initialized = true;
					// 초기 설정 부분.
				}
			}
			return current;
		}
	}

	/// <summary>
	/// Only keys listed here are sent by Serialize(). A stored value whose key is not added in the
	/// constructor is never synced to the server.
	/// </summary>
	private List<string>										keys = new List<string>();
	public	Dictionary<string, pFriend>							Friends = new Dictionary<string, pFriend>();
	#endregion

	public UserData()
	{
		keys.Add(KEY_INITIALIZED);
		keys.Add(KEY_HIGH_SCORE);
		keys.Add(KEY_ROLLS);
		keys.Add(KEY_DO_ROLL);
		keys.Add(KEY_ROLLS_MAX);
		keys.Add(KEY_ROLLS_TIME);
		keys.Add(KEY_ROLLS_INTERVAL);
		keys.Add(KEY_DAILY_TIME);
		keys.Add(KEY_PVP_TOTAL);
		keys.Add(KEY_PVP_WIN);
		keys.Add(KEY_PVP_RATE);
		keys.Add(KEY_PVP_ALLIN_TIME);
		keys.Add(KEY_LEAGUE);

		// Two upgrade slots, matching UPGRADE_PLAYER and UPGRADE_DICE.
		for(int i = 0; i < UPGRADE_COUNT; i++) {
			keys.Add(UpgradeLevel.GetKey(i));
		}

		// tutorial
		keys.Add(KEY_TUTORIAL);
		keys.Add(KEY_BUILDING_COUNT);
		// Inclusive bound, so 31 building slots (00 to 30) are synced, each with floor, level and
		// income.
		for(int i = 0; i <= 30; i++) {
			keys.Add(BuildingFloor.GetKey(i));
			keys.Add(BuildingLevel.GetKey(i));
			keys.Add(BuildingIncome.GetKey(i));
		}

		// Exclusive bound, so 30 mission slots (00 to 29) are synced.
		for(int i = 0; i < 30; i++) {
			keys.Add(Mission.GetKey(i));
			keys.Add(MissionComplete.GetKey(i));
		}

		keys.Add(KEY_PUSH_ID_ROLLS);

		keys.Add(KEY_FREE_ROLLS_BONUS_TIME);
		keys.Add(KEY_FREE_ROLLS_COUNT);

		keys.Add(KEY_SPINS);

		keys.Add(KEY_BOUGHT_TICKET_30DAYS);
		keys.Add(KEY_BOUGHT_TICKET_30DAYS_EXPIRE);
		keys.Add(KEY_TICKET_30DAYS_LOGIN);

		keys.Add(KEY_SHARE);
		keys.Add(KEY_SHARE_RECORD);
		keys.Add(KEY_REVIEW);
		keys.Add(KEY_PUSH_MESSAGE);

		// One key per tutorial index 0 to TUTORIAL_COUNT - 1; a new TUTORIAL_ constant needs
		// TUTORIAL_COUNT raised to be synced.
		for(int i = 0; i < TUTORIAL_COUNT; i++) {
			keys.Add(Tutorials.GetKey(i));
		}

		keys.Add(KEY_MISSION_DAILY_5MIN_DATE);
		keys.Add(KEY_MISSION_DAILY_5MIN);

		keys.Add(KEY_AD_BONUS_GEM_TIME);
		keys.Add(KEY_PLAY_TIME);

		keys.Add(KEY_PVP_AD_COUNT);
		keys.Add(KEY_PVP_GEM_COUNT);

		keys.Add(KEY_ROLL_AD_COUNT);
		keys.Add(KEY_ROLL5_AD_COUNT);
		keys.Add(KEY_PVP_INTER_COUNT);
		keys.Add(KEY_INTERSTITIAL_COUNT);
		
	}

	#region Constant
	public const int RollMaxBase = 50;
	#endregion

	#region Member
	#region Event
	public delegate void OnIntValueChanged(int value);

	public OnIntValueChanged									onLevelChanged;
	#endregion
	#endregion

	#region Data Key
	#region Initialize
	private const string KEY_INITIALIZED						= "key_user_initialized";
	#endregion

	#region User ID
	private const string KEY_ID									= "key_user_id";
	private const string KEY_SESSION							= "key_user_session";
	private const string KEY_NAME								= "key_user_name";
	#endregion

	#region Login
	/// <summary>
	/// The stored key string differs from the property name; changing it orphans the login type
	/// already saved on devices.
	/// </summary>
	private const string KEY_LOGIN_TYPE							= "key_guest";

	public const int LOGIN_NONE									= 0;
	public const int LOGIN_GUEST								= 1;
	public const int LOGIN_FACEBOOK								= 2;
	public const int LOGIN_GOOGLE								= 3;

	/// <summary>
	/// Held in memory only, not in storage, so it starts at 0 on each launch and is not cleared by
	/// Clear().
	/// </summary>
	public static int LastLogin
	{
		get;
		private set;
	}

	private const string KEY_FACEBOOK_ID						= "key_user_facebook_id";
	private const string KEY_GOOGLE_ID							= "key_user_google_id";
	#endregion

	#region Locale
	private const string KEY_LOCALE								= "key_user_locale";
	public string PictureURL									= string.Empty;
	#endregion

	#region Money
	public const string KEY_MONEY								= "key_user_money";
	public const string KEY_HIGH_SCORE							= "key_user_high_score";
	public const string KEY_GEM									= "key_user_gem";
	public const string KEY_FAME								= "key_user_fame";
	#endregion

	#region Roll
	public const string KEY_ROLLS								= "key_user_rolls";
	public const string KEY_DO_ROLL								= "key_user_do_roll";
	public const string KEY_ROLLS_MAX							= "key_user_rolls_max";
	public const string KEY_ROLLS_TIME							= "key_user_rolls_time";					// 마지막으로 roll이 증가한 시간.
	public const string KEY_ROLLS_INTERVAL						= "key_user_rolls_interval";

	private const string KEY_DAILY_TIME							= "key_daily_time";							// 마지막으로 일일 보상을 받은 시간.
	private const string KEY_PVP_ALLIN_TIME						= "key_pvp_allin_time";
	#endregion

	#region Ranking
	public const string KEY_RANKING								= "key_user_ranking";		// 내 랭킹.
	public const string KEY_PVP_TOTAL							= "key_user_pvp_total";		// 총 대결 횟수.
	public const string KEY_PVP_WIN								= "key_user_pvp";			// 이긴 횟수.
	public const string KEY_PVP_RATE							= "key_user_pvp_rate";		// 승률.
	#endregion

	#region league
	public const string KEY_LEAGUE								= "key_user_league";
	#endregion

	#region Upgrade
	/// <summary>
	/// Key patterns take a two-digit index, e.g. index 3 gives "key_user_upgrade_level_03"; the
	/// constructor builds the sync list from the same patterns.
	/// </summary>
	public UserDataManager._Int									UpgradeLevel = new UserDataManager._Int(KEY_UPGRADE_LEVEL, 0);
	public const int UPGRADE_PLAYER								= 0;
	public const int UPGRADE_DICE								= 1;
	public const int UPGRADE_COUNT								= 2;
	public const string KEY_UPGRADE_LEVEL						= "key_user_upgrade_level_{0:00}";
	#endregion

	#region Tutorial
	public static Texture2D										Image;

	private const string KEY_TUTORIAL							= "key_user_tutorial";
	#endregion

	#region Tutorials
	/// <summary>
	/// Values are slot indexes, not display order; 5 and 6 are used by the dice constants.
	/// </summary>
	public const int TUTORIAL_DICE								= 0;
	public const int TUTORIAL_DICE_BUTTON						= 6;
	public const int TUTORIAL_DICE_UPGRADE_BUTTON				= 5;
	public const int TUTORIAL_CAR								= 1;
	public const int TUTORIAL_CAR_BUTTON						= 2;
	public const int TUTORIAL_CAR_PROFILE						= 3;
	public const int TUTORIAL_CAR_UPGRADE_BUTTON				= 4;
	public const int TUTORIAL_FIRST_DAILY						= 7;
	public const int TUTORIAL_BUILDING_INCOME					= 8;
	public const int TUTORIAL_COUNT								= 9;

	public UserDataManager._Bool								Tutorials = new UserDataManager._Bool(KEY_TUTORIALS, false);

	private const string KEY_TUTORIALS							= "key_user_tutorials_{0:00}";
	#endregion

	#region Building
	public const string KEY_BUILDING_COUNT						= "key_user_building_count";
	/// <summary>
	/// Unlike missions and upgrades these patterns have no underscore before the number, e.g.
	/// "key_user_building_floor07".
	/// </summary>
	public const string KEY_BUILDING_FLOOR						= "key_user_building_floor{0:00}";
	public const string KEY_BUILDING_LEVEL						= "key_user_building_level{0:00}";
	public const string KEY_BUILDING_INCOME						= "key_user_building_income{0:00}";

	public UserDataManager._Int									BuildingFloor = new UserDataManager._Int(KEY_BUILDING_FLOOR, 0);
	public UserDataManager._Int									BuildingLevel = new UserDataManager._Int(KEY_BUILDING_LEVEL, 0);
	public UserDataManager._Long								BuildingIncome = new UserDataManager._Long(KEY_BUILDING_INCOME, 0);
	#endregion

	#region Mission
	public const string KEY_MISSION								= "key_user_mission_{0:00}";
	public const string KEY_MISSION_COMPLETE					= "key_user_mission_complete_{0:00}";

	public UserDataManager._Int									Mission = new UserDataManager._Int(KEY_MISSION, 0);
	public UserDataManager._Int									MissionComplete = new UserDataManager._Int(KEY_MISSION_COMPLETE, 0);
	#endregion

	#region Push
	private const string KEY_PUSH_ID_ROLLS						= "key_user_push_rolls";
	private const string KEY_PUSH_ID_DAILY						= "key_user_push_daily";
	#endregion

	#region Free coin
	private const string KEY_FREE_ROLLS_BONUS_TIME				= "key_user_free_rolls_time";
	private const string KEY_FREE_ROLLS_COUNT					= "key_user_free_rolls_count";
	#endregion

	#region Spin
	public const string KEY_SPINS								= "key_user_spins";
	#endregion

	#region 30Days
	private const string KEY_BOUGHT_TICKET_30DAYS				= "key_user_bought_ticket_30days";
	private const string KEY_BOUGHT_TICKET_30DAYS_EXPIRE		= "key_user_bought_ticket_30days_expire";
	private const string KEY_TICKET_30DAYS_LOGIN				= "key_user_ticket_30days_login";
	#endregion

	#region Share & Review
	public const string KEY_SHARE								= "key_share";
	public const string KEY_SHARE_RECORD						= "key_share_record";
	public const string KEY_REVIEW								= "key_review";
	#endregion

	#region Sound Option
	private const string KEY_MUSIC								= "key_music";
	#endregion

	#region Push
	private const string KEY_PUSH_MESSAGE						= "key_push_message";
	#endregion

	#region Mission Daily 5Min
	private const string KEY_MISSION_DAILY_5MIN_DATE			= "key_mission_daily_5min_date";
	private const string KEY_MISSION_DAILY_5MIN					= "key_mission_daily_5min";
	#endregion

	#region Bonus Gem by ad
	private const string KEY_AD_BONUS_GEM_TIME					= "key_ad_bonus_gem_time";
	#endregion

	#region Tracking
	private const string KEY_PLAY_TIME							= "play_time";
	#endregion

	#region Ad
	private const string KEY_PVP_AD_COUNT						= "key_pvp_ad_count";
	private const string KEY_PVP_GEM_COUNT						= "key_pvp_gem_count";
	private const string KEY_ROLL_AD_COUNT						= "key_roll_ad_count";
	private const string KEY_ROLL5_AD_COUNT						= "key_roll5_ad_count";
	private const string KEY_PVP_INTER_COUNT					= "key_pvp_inter_count";
	private const string KEY_INTERSTITIAL_COUNT					= "key_interstitial_count";
	#endregion
	#endregion

	#region Properties
	/// <summary>
	/// 데이터 초기화 여부.
	/// </summary>
	/// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
	public bool Initialized
	{
		get
		{
			return UserDataManager.GetBool(KEY_INITIALIZED, false);
		}
		set
		{
			UserDataManager.SetBool(KEY_INITIALIZED, value);
		}
	}

	/// <summary>
	/// 유저 ID.
	/// </summary>
	/// <value>The ID.</value>
	public string ID
	{
		get
		{
			return UserDataManager.GetString(KEY_ID, string.Empty);
		}
		set
		{
			UserDataManager.SetString(KEY_ID, value);
		}
	}

	public long Session
	{
		get
		{
			return UserDataManager.GetLong(KEY_SESSION, 0);
		}
		set
		{
			UserDataManager.SetLong(KEY_SESSION, value);
		}
	}

	/// <summary>
	/// 유저 이름.
	/// </summary>
	/// <value>The name.</value>
	public string Name
	{
		get
		{
			return UserDataManager.GetString(KEY_NAME, "Guest");
		}
		set
		{
			UserDataManager.SetString(KEY_NAME, value);
		}
	}

	/// <summary>
	/// 로그인 종류(none:0, guest:1, facebook:2, google:3).
	/// </summary>
	/// <value>The type of the login.</value>
	public int LoginType
	{
		get
		{
			return UserDataManager.GetInt(KEY_LOGIN_TYPE, LOGIN_NONE);
		}
		set
		{
			UserDataManager.SetInt(KEY_LOGIN_TYPE, value);
		}
	}

	/// <summary>
	/// facebook user id.
	/// </summary>
	/// <value>The Facebook ID.</value>
	public string FacebookID
	{
		get
		{
			return UserDataManager.GetString(KEY_FACEBOOK_ID, string.Empty);
		}
		set
		{
			UserDataManager.SetString(KEY_FACEBOOK_ID, value);
		}
	}

	/// <summary>
	/// google user id.
	/// </summary>
	/// <value>The Google ID.</value>
	public string GoogleID
	{
		get
		{
			return UserDataManager.GetString(KEY_GOOGLE_ID, string.Empty);
		}
		set
		{
			UserDataManager.SetString(KEY_GOOGLE_ID, value);
		}
	}

	/// <summary>
	/// 지역.
	/// </summary>
	/// <value>The locale.</value>
	public string Locale
	{
		get
		{
			return UserDataManager.GetString(KEY_LOCALE, string.Empty);
		}
		set
		{
			UserDataManager.SetString(KEY_LOCALE, value);
		}
	}

	/// <summary>
	/// 보유 머니.
	/// </summary>
	/// <value>The money.</value>
	public double Money
	{
		get
		{
			return UserDataManager.GetDouble(KEY_MONEY, 1000);
		}
		set
		{
			// Raising money also raises HighScore, so HighScore never ends below any money value
			// set through here.
			if(HighScore < value) {
				HighScore = value;
			}
			UserDataManager.SetDouble(KEY_MONEY, value);
		}
	}

	/// <summary>
	/// 최고점수.
	/// </summary>
	/// <value>The high score.</value>
	public double HighScore
	{
		get
		{
			// A fresh save reports a high score of 10000 while money starts at 1000.
			return UserDataManager.GetDouble(KEY_HIGH_SCORE, 10000);
		}
		set
		{
			UserDataManager.SetDouble(KEY_HIGH_SCORE, value);
		}
	}

	/// <summary>
	/// 보유 젬.
	/// </summary>
	/// <value>The gem.</value>
	public int Gem
	{
		get
		{
			return UserDataManager.GetInt(KEY_GEM, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_GEM, value);
		}
	}

	/// <summary>
	/// 보유 명성.
	/// </summary>
	/// <value>The fame.</value>
	public int Fame
	{
		get
		{
			return UserDataManager.GetInt(KEY_FAME, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_FAME, value);
		}
	}

	/// <summary>
	/// roll 개수.
	/// </summary>
	/// <value>The rolls.</value>
	public int Rolls
	{
		get
		{
			return UserDataManager.GetInt(KEY_ROLLS, RollMaxBase);
		}
		set
		{
			// Negative values are stored as 0, so subtracting past zero leaves 0 rolls.
			if(value < 0) {
				UserDataManager.SetInt(KEY_ROLLS, 0);
			} else {
				UserDataManager.SetInt(KEY_ROLLS, value);
			}
		}
	}

	/// <summary>
	/// Rolls > 0 && DoRoll == 0 일 경우만 보유한 주사위가 굴러간다.
	/// </summary>
	/// <value>The i do roll.</value>
	public int DoRoll
	{
		get
		{
			return UserDataManager.GetInt(KEY_DO_ROLL, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_DO_ROLL, value);
		}
	}

	/// <summary>
	/// roll 최대치.
	/// </summary>
	/// <value>The rolls max.</value>
	public int RollsMax
	{
		get
		{
			return UserDataManager.GetInt(KEY_ROLLS_MAX, RollMaxBase);
		}
		set
		{
			UserDataManager.SetInt(KEY_ROLLS_MAX, value);
		}
	}

	/// <summary>
	/// 마지막으로 roll이 증가한 시간.
	/// </summary>
	/// <value>The rolls time.</value>
	public long RollsTime
	{
		get {
			return UserDataManager.GetLong(KEY_ROLLS_TIME, 0);
		}
		set
		{
			UserDataManager.SetLong(KEY_ROLLS_TIME, value);
		}
	}

	/// <summary>
	/// roll 충전시간.
	/// </summary>
	/// <value>The rolls interval.</value>
	public int RollsInterval
	{
		get
		{
			// Recharge interval defaults to 3600.
			return UserDataManager.GetInt(KEY_ROLLS_INTERVAL, 3600);
		}
		set
		{
			UserDataManager.SetInt(KEY_ROLLS_INTERVAL, value);
		}
	}

	/// <summary>
	/// 마지막으로 일일 보상을 받은 시간.
	/// </summary>
	/// <value>The daily time.</value>
	public long DailyTime
	{
		get
		{
			return UserDataManager.GetLong(KEY_DAILY_TIME, 0);
		}
		set
		{
			UserDataManager.SetLong(KEY_DAILY_TIME, value);
		}
	}

	/// <summary>
	/// 마지막으로 PVP All-In 시간.
	/// </summary>
	/// <value>The PVP all-in time.</value>
	public long PVPAllInTime
	{
		get
		{
			return UserDataManager.GetLong(KEY_PVP_ALLIN_TIME, 0);
		}
		set
		{
			UserDataManager.SetLong(KEY_PVP_ALLIN_TIME, value);
		}
	}

	/// <summary>
	/// 리더보드 랭크.
	/// </summary>
	/// <value>The ranking.</value>
	public int Ranking
	{
		get
		{
			return UserDataManager.GetInt(KEY_RANKING, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_RANKING, value);
		}
	}

	/// <summary>
	/// PVP 도전 횟수.
	/// </summary>
	/// <value>The PVP total.</value>
	public int PVPTotal
	{
		get
		{
			return UserDataManager.GetInt(KEY_PVP_TOTAL, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_PVP_TOTAL, value);
		}
	}

	/// <summary>
	/// PVP 성공 횟수.
	/// </summary>
	/// <value>The PVP win.</value>
	public int PVPWin
	{
		get
		{
			return UserDataManager.GetInt(KEY_PVP_WIN, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_PVP_WIN, value);
		}
	}

	/// <summary>
	/// PVP 승률.
	/// </summary>
	/// <value>The PVP rate.</value>
	public float PVPRate
	{
		get
		{
			// A player with no PVP games reports a 0.5 rate.
			return UserDataManager.GetFloat(KEY_PVP_RATE, 0.5f);
		}
		set
		{
			UserDataManager.SetFloat(KEY_PVP_RATE, value);
		}
	}

	/// <summary>
	/// 현재 리그.
	/// </summary>
	/// <value>The league.</value>
	public int League
	{
		get
		{
			return UserDataManager.GetInt(KEY_LEAGUE, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_LEAGUE, value);
		}
	}

	/// <summary>
	/// 튜토리얼 인덱스.
	/// </summary>
	/// <value>The tutorial.</value>
	public int Tutorial
	{
		get
		{
			// -1 is the default before any tutorial index is stored.
			return UserDataManager.GetInt(KEY_TUTORIAL, -1);
		}
		set
		{
			UserDataManager.SetInt(KEY_TUTORIAL, value);
		}
	}

	/// <summary>
	/// 건물 보유 개수.
	/// </summary>
	/// <value>The building count.</value>
	public int BuildingCount
	{
		get
		{
			return UserDataManager.GetInt(KEY_BUILDING_COUNT, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_BUILDING_COUNT, value);
		}
	}

	/// <summary>
	/// 주사위 굴림 갯수 추가 푸시 ID.
	/// </summary>
	/// <value>The push identifier rolls.</value>
	public int PushIdRolls
	{
		get
		{
			return UserDataManager.GetInt(KEY_PUSH_ID_ROLLS, -1);
		}
		set
		{
			UserDataManager.SetInt(KEY_PUSH_ID_ROLLS, value);
		}
	}

	/// <summary>
	/// 일일 보상 받기 푸시 ID.
	/// </summary>
	/// <value>The push identifier daily.</value>
	public int PushIdDaily
	{
		get
		{
			return UserDataManager.GetInt(KEY_PUSH_ID_DAILY, -1);
		}
		set
		{
			UserDataManager.SetInt(KEY_PUSH_ID_DAILY, value);
		}
	}

	/// <summary>
	/// 보너스 코인 충전 시간.
	/// </summary>
	/// <value>The free roll bonus time.</value>
	public long FreeRollsBonusTime
	{
		get
		{
			return UserDataManager.GetLong(KEY_FREE_ROLLS_BONUS_TIME, 0);
		}
		set
		{
			UserDataManager.SetLong(KEY_FREE_ROLLS_BONUS_TIME, value);
		}
	}

	/// <summary>
	/// 보너스 코인 충전 횟수.
	/// </summary>
	/// <value>The free roll bonus count.</value>
	public int FreeRollsBonusCount
	{
		get
		{
			return UserDataManager.GetInt(KEY_FREE_ROLLS_COUNT, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_FREE_ROLLS_COUNT, value);
		}
	}

	/// <summary>
	/// 스핀 보유 량.
	/// </summary>
	/// <value>The spins.</value>
	public int Spins
	{
		get
		{
			return UserDataManager.GetInt(KEY_SPINS, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_SPINS, value);
		}
	}

	/// <summary>
	/// 30일권을 구매하였는지의 여부.
	/// </summary>
	/// <value><c>true</c> if Bought Ticket30 Days; otherwise, <c>false</c>.</value>
	public int BoughtTicket30Days
	{
		get
		{
			return UserDataManager.GetInt(KEY_BOUGHT_TICKET_30DAYS, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_BOUGHT_TICKET_30DAYS, value);
		}
	}

	/// <summary>
	/// 30일권을 구매한 시간 + 30일.
	/// </summary>
	/// <value>The boguht ticket30 days expire.</value>
	public int BoughtTicket30DaysExpire
	{
		get
		{
			return UserDataManager.GetInt(KEY_BOUGHT_TICKET_30DAYS_EXPIRE, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_BOUGHT_TICKET_30DAYS_EXPIRE, value);
		}
	}

	/// <summary>
	/// 30일권 구매 후 첫 보상을 받았는지의 여부.
	/// </summary>
	/// <value><c>true</c> if ticket30 days login; otherwise, <c>false</c>.</value>
	public int Ticket30DaysLogin
	{
		get
		{
			return UserDataManager.GetInt(KEY_TICKET_30DAYS_LOGIN, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_TICKET_30DAYS_LOGIN, value);
		}
	}

	/// <summary>
	/// 최초 공유하기를 하였는지의 여부.
	/// </summary>
	/// <value><c>true</c> if share; otherwise, <c>false</c>.</value>
	public int Share
	{
		get
		{
			return UserDataManager.GetInt(KEY_SHARE, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_SHARE, value);
		}
	}

	/// <summary>
	/// 기록을 공유하여 보상받은 횟수.
	/// </summary>
	/// <value>The share record.</value>
	public int ShareRecord
	{
		get
		{
			return UserDataManager.GetInt(KEY_SHARE_RECORD, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_SHARE_RECORD, value);
		}
	}

	/// <summary>
	/// 리뷰를 하였는지의 여부.
	/// </summary>
	/// <value><c>true</c> if review; otherwise, <c>false</c>.</value>
	public int Review
	{
		get
		{
			return UserDataManager.GetInt(KEY_REVIEW, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_REVIEW, value);
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="UserData"/> music.
	/// </summary>
	/// <value><c>true</c> if music; otherwise, <c>false</c>.</value>
	public bool Music
	{
		get{
			return UserDataManager.GetBool(KEY_MUSIC, true);
		}
		set{
			UserDataManager.SetBool(KEY_MUSIC, value);
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether [push message].
	/// </summary>
	/// <value><c>true</c> if [push message]; otherwise, <c>false</c>.</value>
	public bool PushMessage
	{
		get{
			return UserDataManager.GetBool(KEY_PUSH_MESSAGE, true);
		}
		set{
			UserDataManager.SetBool(KEY_PUSH_MESSAGE, value);
		}
	}

	/// <summary>
	/// Gets or sets the mission daily 5 min date.
	/// </summary>
	/// <value>The mission daily 5 min date.</value>
	public int MissionDaily5MinDate
	{
		get{
			return UserDataManager.GetInt(KEY_MISSION_DAILY_5MIN_DATE, 0);
		}
		set{
			UserDataManager.SetInt(KEY_MISSION_DAILY_5MIN_DATE, value);
		}
	}

	/// <summary>
	/// Gets or sets the mission daily 5 min.
	/// </summary>
	/// <value>The mission daily 5 min.</value>
	public int MissionDaily5Min
	{
		get{
			return UserDataManager.GetInt(KEY_MISSION_DAILY_5MIN, 0);
		}
		set{
			UserDataManager.SetInt(KEY_MISSION_DAILY_5MIN, value);
		}
	}

	/// <summary>
	/// Gets or sets the ad bonus gem time.
	/// </summary>
	/// <value>The ad bonus gem time.</value>
	public long AdBonusGemTime
	{
		get
		{
			return UserDataManager.GetLong(KEY_AD_BONUS_GEM_TIME, 0);
		}
		set
		{
			UserDataManager.SetLong(KEY_AD_BONUS_GEM_TIME, value);
		}
	}

	/// <summary>
	/// Gets or sets the play time.
	/// </summary>
	/// <value>The play time.</value>
	public long PlayTime
	{
		get
		{
			return UserDataManager.GetLong(KEY_PLAY_TIME, 0);
		}
		set
		{
			UserDataManager.SetLong(KEY_PLAY_TIME, value);
		}
	}

	/// <summary>
	/// Gets or sets the pvp ad count.
	/// </summary>
	/// <value>The pvp ad count.</value>
	public int PvpAdCount
	{
		get
		{
			return UserDataManager.GetInt(KEY_PVP_AD_COUNT, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_PVP_AD_COUNT, value);
		}
	}

	/// <summary>
	/// Gets or sets the pvp gem count.
	/// </summary>
	/// <value>The pvp gem count.</value>
	public int PvpGemCount
	{
		get
		{
			return UserDataManager.GetInt(KEY_PVP_GEM_COUNT, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_PVP_GEM_COUNT, value);
		}
	}

	/// <summary>
	/// Gets or sets the roll ad count.
	/// </summary>
	/// <value>The roll ad count.</value>
	public int RollAdCount
	{
		get
		{
			return UserDataManager.GetInt(KEY_ROLL_AD_COUNT, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_ROLL_AD_COUNT, value);
		}
	}

	/// <summary>
	/// Gets or sets the roll5 ad count.
	/// </summary>
	/// <value>The roll5 ad count.</value>
	public int Roll5AdCount
	{
		get
		{
			return UserDataManager.GetInt(KEY_ROLL5_AD_COUNT, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_ROLL5_AD_COUNT, value);
		}
	}

	/// <summary>
	/// Gets or sets the pvp inter count.
	/// </summary>
	/// <value>The pvp inter count.</value>
	public int PvpInterCount
	{
		get
		{
			return UserDataManager.GetInt(KEY_PVP_INTER_COUNT, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_PVP_INTER_COUNT, value);
		}
	}

	/// <summary>
	/// Gets or sets the interstitial count.
	/// </summary>
	/// <value>The interstitial count.</value>
	public int InterstitialCount
	{
		get
		{
			return UserDataManager.GetInt(KEY_INTERSTITIAL_COUNT, 0);
		}
		set
		{
			UserDataManager.SetInt(KEY_INTERSTITIAL_COUNT, value);
		}
	}
	#endregion

	#region Method
	public void SetData(pUser user)
	{
		// After a logout the incoming server data is dropped, so a late response cannot refill a
		// cleared save.
		if(LoadingPanel.IsLogout) {
			return;
		}
		
		// Storage is wiped first, so any local key the server user lacks falls back to its
		// default.
		UserDataManager.Reset();

		Name = user.Name;
		ID = user.UserID;
		Locale = user.Locale;
		Session = user.Session;

		FacebookID = user.FacebookID;
		GoogleID = user.GoogleID;

		// A server money of 0 becomes 1000, the same value a fresh save starts with.
		Money = user.Money == 0 ? 1000 : user.Money;
		Gem = user.Gem;
		Rolls = user.Roll;
		Fame = user.Fame;

		// An empty Data string skips Deserialize, leaving only the fields set above.
		if(user.Data.Length > 0) {
			Deserialize(user.Data);
		}

		// Runs after all writes so later reads see the newly stored values.
		UserDataManager.ClearCache();
	}

	public static void Clear()
	{
		current = null;
	}

	public string Serialize()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		// Raw stored strings are copied as they are, and keys with an empty value are left out of
		// the JSON.
		for(int i = 0, count = keys.Count; i < count; i++) {
			string key = keys[i];
			string value = SecurityPlayerPrefs.GetRawValue(key);
			if(value.Length > 0) {
				data.Add(key, value);
			}
		}

		return Json.Serialize(data);
	}

	public void Deserialize(string text)
	{
		// Each value is cast to string, so the JSON must map keys to string values; the null or
		// non-object case is not handled here.
		Dictionary<string, object> dictionary = (Dictionary<string, object>)Json.Deserialize(text);
		Dictionary<string, object>.Enumerator e = dictionary.GetEnumerator();
		while(e.MoveNext()) {
			// Every key in the JSON is written, including keys that are not in the sync list.
			SecurityPlayerPrefs.SetRawValue(e.Current.Key, (string)e.Current.Value);
		}
	}

	public void Logout()
	{
		if(LoginType == LOGIN_GOOGLE && SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected) {
			SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Disconnect();
		}

		// The login type is cleared before GoToLoading drops the instance, so storage records no
		// login.
		LastLogin = LoginType = LOGIN_NONE;

		GoToLoading();
	}

	private void GoToLoading()
	{
		// Writes through current, so this needs the singleton still set; it must run before
		// Clear().
		current.ID = string.Empty;
		LoadingPanel.IsLogout = true;

		Clear();
		UserDataManager.Reset();

		SSingleton<TimeManager>.Instance.Clear();
		UserController.Clear();

		// The loading scene is loaded after all state is dropped, so loading starts from an empty user.
		UnityEngine.SceneManagement.SceneManager.LoadScene((int)Scene.Loading);
	}

	public void Login(int index)
	{
		switch(index) {
			case 0:
				// Only index 0 starts a Google connection; index 1 and any other value do nothing.
				GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
				SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
				break;
			case 1:
				break;
		}
	}

	private void GetFacebookInfo()
	{
	}

	private void OnGoogleConnectionResult(GooglePlayConnectionResult result) 
	{
		// Unsubscribed first so repeated Login calls do not stack handlers.
		GooglePlayConnection.ActionConnectionResultReceived -= OnGoogleConnectionResult;
		if(result.IsSuccess) {
			GoogleID = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId;
			Name = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.name;
			PictureURL = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.iconImageUrl;

			// Login type is set and the server check runs only once the small photo arrives, not
			// on the connection result itself.
			SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.SmallPhotoLoaded += delegate(Texture2D photo) {
				GamePanel.Instance.imgProfile.texture = Image = photo;
				LoginType = LOGIN_GOOGLE;
				CheckExist(LOGIN_GOOGLE, SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId);
			};

			if(SSingleton<OptionPopup>.Instance.Visible) {
				SSingleton<OptionPopup>.Instance.OnBtnCancel();
			}
		}
	}

	private void CheckExist(int loginType, string userID)
	{
		pCheckExist param = new pCheckExist();
		LastLogin = param.LoginType = loginType;
		param.UserID = userID;

		UserController.CheckExist(param, delegate(BaseProtocol response) {
			pCheckExist res = response as pCheckExist;
			// A new account is pushed to the server; an existing one restarts at the loading scene
			// so its data is loaded from there.
			if(res.IsNew) {
				UserController.Update(new pBase(), null);
			} else {
				GoToLoading();
			}
		});
	}
	#endregion
}
