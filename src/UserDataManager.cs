/*
 * Holds three classes: the Android back-key handler, AppData's constants and saved settings, and
 * UserDataManager. UserDataManager reads and writes typed values through SecurityPlayerPrefs, with
 * a cache in front. Each AppData saved property maps one key to a UserDataManager getter and
 * setter, so it persists through that same cache. The _Value classes build numbered keys from a
 * format string. Int handlers let other code react to writes of a given key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The back key closes the topmost open popup in a fixed order; on the loading scene it checks only the
/// message and exit popups.
/// </summary>
public class AndroidBackButton: MonoBehaviour {

	static public bool TnkExit = false;

	void Update()
	{
		// Also runs in the Windows and macOS editors, so the Escape key can be tried there.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{

		    if (Input.GetKeyDown(KeyCode.Escape)) 
			{
				// Compares the active scene's build index with the int value of Scene.Loading.
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scene.Loading)
				{
					// Here the message popup closes before the exit popup, the reverse of the
					// order used on other scenes.
					if (MessagePopup.Instance.Visible)
						MessagePopup.Instance.OnBtnCancel();
					else if (ExitPopup.Instance.Visible)
						ExitPopup.Instance.OnBtnCancel();
					else
						ExitPopup.Instance.Show();
					        
				}

				else
				{
					// While a tutorial runs, the back key does nothing outside the loading scene.
					if(!TutorialPopup.Instance.IsTutorial)
					{
						if (ExitPopup.Instance.Visible)
						{
							ExitPopup.Instance.OnBtnCancel();
						}
						else if (MessagePopup.Instance.Visible)
						{
							MessagePopup.Instance.OnBtnCancel();
						}
						else if (DevPopup.Instance.Visible)
						{
							DevPopup.Instance.OnBtnCancel();
						}
						else if (EventPopup.Instance.Visible)
						{
							EventPopup.Instance.OnBtnCancel();
						}
						else if (ShopPopup.Instance.Visible)
						{
							ShopPopup.Instance.OnBtnCancel();
						}
						else if (AdPopup.Instance.Visible)
						{
							AdPopup.Instance.OnBtnCancel();
						}
						else if (MissionPopup.Instance.Visible)
						{
							MissionPopup.Instance.OnBtnCancel();
						}
						else if (PVPAdPopup.Instance.Visible)
						{
							PVPAdPopup.Instance.OnBtnCancel();
						}
						else if (CouponPopup.Instance.Visible)
						{
							CouponPopup.Instance.OnBtnCancel();
						}
						else if (OptionPopup.Instance.Visible)
						{
							OptionPopup.Instance.OnBtnCancel();
						}
						else if (ItemUpgradePopup.Instance.Visible)
						{
							ItemUpgradePopup.Instance.OnBtnCancel();
						}
						else if (BuildingUpgradePopup.Instance.Visible)
						{
							BuildingUpgradePopup.Instance.OnBtnCancel();
						}
						else if (SharePopup.Instance.Visible)
						{
							SharePopup.Instance.OnBtnCancel();
						}
						else if (ProfilePopup.Instance.Visible)
						{
							ProfilePopup.Instance.OnBtnCancel();
						}
						else if (DailyPopup.Instance.Visible)
						{
							DailyPopup.Instance.OnBtnCancel();
						}
						else if (GamePanel.Instance.listLeague.activeInHierarchy) {
							GamePanel.Instance.listLeague.SetActive(false);
						}
						else if (BuildingPanel.Instance.Visible) {
							BuildingPanel.Instance.Hide ();
						}
						else
						{
							// With nothing left to close, the back key opens the exit popup.
							ExitPopup.Instance.Show();
						}
					}

				}
            }
		}
	}
}
public class AppData {

	public enum ePlatform {
		PlayStore,
		TStore,
		AppStore,
		Standalone,
		Xsolla,
	}

	public const string SERVER_URL = "https://game-server.example/";
	public const string BILLING_SERVER_URL = "http://billing-server.example/";

	public const string VERSION = "1.0.0";
	public const string SERVER_VERSION = "3";
	public const string ATLAS_FLAG = "Atlas/flags";

	public const string Package = "com.meldeto.towerkings";

	public const string MarketURL = "https://www.taptap.com/app/64285";
	public const string MarketURI = "https://www.taptap.com/app/64285";
	public const string ANALYTICS_ID = "YOUR_ANALYTICS_ID";

	public const string ADMOB_VIDEO_ID = "YOUR_ADMOB_VIDEO_ID";
	public const string ADMOB_HOUSE_BANNER_ID = "YOUR_ADMOB_HOUSE_BANNER_ID";
	public const string ADMOB_INTERSTITIONAL_ID = "YOUR_ADMOB_INTERSTITIAL_ID";
	public const string ADMOB_VIDEO_SKIP_ID = "YOUR_ADMOB_VIDEO_SKIP_ID";
	public const string ADMOB_INTERSTITIONAL_BATTLE_ID = "YOUR_ADMOB_INTERSTITIAL_BATTLE_ID";
	public const string ADMOB_BOTTOM_ID = "YOUR_ADMOB_BOTTOM_ID";

	public const string IGAWORKS_APP_KEY = "YOUR_IGAWORKS_APP_KEY";
	public const string IGAWORKS_HASH_KEY = "YOUR_IGAWORKS_HASH_KEY";

	public const string ONEWAY_PUBLISH_ID = "YOUR_ONEWAY_PUBLISH_ID";
	public const string ONESIGNAL_KEY = "YOUR_ONESIGNAL_KEY";
	public const string GCM_ID = "YOUR_GCM_ID";

	public const string LEADERBOARD_RICH = "YOUR_LEADERBOARD_RICH_ID";
	public const string LEADERBOARD_BATTLE_WINNERS = "YOUR_LEADERBOARD_BATTLE_WINNERS_ID";

	public const string DOCS_LOCALIZATION = "Localization";

	public const string FORMAT_LEVEL = "Lv {0}";
	public const string FORMAT_MAX_LEVEL = "MAX Lv {0}";
	/// <summary>
	/// N0 groups digits and drops decimals, e.g. 1234567 gives $1,234,567 with comma grouping; the
	/// separator follows the current culture.
	/// </summary>
	public const string FORMAT_MONEY = "${0:N0}";
	public const string FORMAT_MONEY_PLUS = "+${0:N0}";
	public const string FORMAT_MONEY_MINUS = "-${0:N0}";

	/// <summary>
	/// Always PlayStore, whatever the build.
	/// </summary>
	public static ePlatform Platform {
		get { return ePlatform.PlayStore; }
	}



	/// <summary>
	/// The server is GAME_SERVER_URL when that environment variable is set, else SERVER_URL; it
	/// ends in a slash, so post should not start with one.
	/// </summary>
	public static string ServerURL (string post) {
		string server = System.Environment.GetEnvironmentVariable ("GAME_SERVER_URL");
		return string.Format ("{0}{1}", string.IsNullOrEmpty (server) ? SERVER_URL : server, post);
	}

	/// <summary>
	/// Joins server and post as given, without the environment lookup, so server needs its own
	/// trailing slash.
	/// </summary>
	public static string ServerURL (string server, string post) {
		return string.Format ("{0}{1}", server, post);
	}

	const string KEY_PREMIUM = "key_premium";
	/// <summary>
	/// Like the counters and times below, this goes through UserDataManager, so a write is cached
	/// and stored at once; an absent key reads as false or 0.
	/// </summary>
	public static bool Premium {
		get { return UserDataManager.GetBool (KEY_PREMIUM, false); }
		set { UserDataManager.SetBool (KEY_PREMIUM, value); }
	}

	const string KEY_ADS_COUNT = "key_ads_count";
	public static int AdsCount {
		get { return UserDataManager.GetInt (KEY_ADS_COUNT, 0); }
		set { UserDataManager.SetInt (KEY_ADS_COUNT, value); }
	}

	const string KEY_BONUS_COUNT = "key_bonus_count";
	public static int BonusCount {
		get { return UserDataManager.GetInt (KEY_BONUS_COUNT, 0); }
		set { UserDataManager.SetInt (KEY_BONUS_COUNT, value); }
	}

	public const long LastInterval = 60;
	const string KEY_LAST_QUIT = "key_last_quit";
	public static long LastQuit {
		get { return UserDataManager.GetLong (KEY_LAST_QUIT, 0); }
		set { UserDataManager.SetLong (KEY_LAST_QUIT, value); }
	}

	public static Dictionary<string, object> notification = null;

	/// <summary>
	/// 60 * 60 * 12 = 43200.
	/// </summary>
	public const long EventInterval = 60 * 60 * 12;
	const string KEY_EVENT_POPUP = "key_event_popup";
	public static long EventPopup {
		get { return UserDataManager.GetLong (KEY_EVENT_POPUP, 0); }
		set { UserDataManager.SetLong (KEY_EVENT_POPUP, value); }
	}
}

/// <summary>
/// Typed saved values over SecurityPlayerPrefs, with a read cache; every SetInt of a key runs its
/// handlers, also when the value is unchanged.
/// </summary>
public class UserDataManager {

	/// <summary>
	/// Holds each key's value after its first read or any write, so repeated reads skip
	/// SecurityPlayerPrefs.
	/// </summary>
	private static Dictionary<string, object> cache = new Dictionary<string, object> ();
	/// <summary>
	/// One multicast handler per key; only int writes through Set invoke it.
	/// </summary>
	private static Dictionary<string, UserData.OnIntValueChanged> handlers = new Dictionary<string, UserData.OnIntValueChanged> ();

	/// <summary>
	/// Keys of an indexed value, e.g. format "key_user_mission_{0:00}" and index 3 give
	/// "key_user_mission_03".
	/// </summary>
	public class _Value<T> {
		private string format;
		private T defaultValue;

		public _Value (string format, T defaultValue) {
			this.format = format;
			this.defaultValue = defaultValue;
		}

		public string GetKey (int i) {
			return string.Format (format, i);
		}

		/// <summary>
		/// An index never written reads as defaultValue, and an int write to a numbered key also
		/// runs that key's handlers.
		/// </summary>
		public T this [int i] {
			get { return Get (GetKey (i), defaultValue); }
			set { Set (GetKey (i), value); }
		}
	}

	/// <summary>
	/// Non-generic subclasses that fix T as int, long or bool.
	/// </summary>
	public class _Int : _Value<int> {
		public _Int (string format, int defaultValue) : base (format, defaultValue) { }
	}

	public class _Long : _Value<long> {
		public _Long (string format, long defaultValue) : base (format, defaultValue) { }
	}

	public class _Bool : _Value<bool> {
		public _Bool (string format, bool defaultValue) : base (format, defaultValue) { }
	}

	/// <summary>
	/// A cached value is used only if it is a T. Otherwise the stored value is read with
	/// defaultValue and cached. For example, GetLong on a key cached as an int reads it again as a
	/// long rather than failing the cast.
	/// </summary>
	private static T Get<T> (string key, T defaultValue) {
		object value;
		if (!cache.TryGetValue (key, out value) || !(value is T))
			cache[key] = value = SecurityPlayerPrefs.Get (key, defaultValue);
		return (T)value;
	}

	private static void Set<T> (string key, T value) {
		// Storage is written before the cache and both before notifying, so a handler that reads
		// the key back sees the new value.
		SecurityPlayerPrefs.Set (key, value);
		cache[key] = value;

		UserData.OnIntValueChanged handler;
		// Non-int values, keys without handlers, and keys whose handlers were all removed stop
		// here.
		if (!(value is int) || !handlers.TryGetValue (key, out handler) || handler == null)
			return;
		// GetInvocationList returns an array, so removing from handlers[key] inside the loop does
		// not disturb the iteration.
		foreach (UserData.OnIntValueChanged h in handler.GetInvocationList ()) {
			// Handlers of destroyed objects (an earlier scene) are dropped instead of run.
			if (h.Target is UnityEngine.Object && (UnityEngine.Object)h.Target == null)
				handlers[key] -= h;
			else
				h ((int)(object)value);
		}
	}

	/// <summary>
	/// Each typed pair fixes T for Get and Set; only SetInt reaches the int handlers, since the
	/// other setters pass non-int values.
	/// </summary>
	public static int GetInt (string key, int defaultValue) { return Get (key, defaultValue); }
	public static void SetInt (string key, int value) { Set (key, value); }
	public static long GetLong (string key, long defaultValue) { return Get (key, defaultValue); }
	public static void SetLong (string key, long value) { Set (key, value); }
	public static float GetFloat (string key, float defaultValue) { return Get (key, defaultValue); }
	public static void SetFloat (string key, float value) { Set (key, value); }
	public static double GetDouble (string key, double defaultValue) { return Get (key, defaultValue); }
	public static void SetDouble (string key, double value) { Set (key, value); }
	public static bool GetBool (string key, bool defaultValue) { return Get (key, defaultValue); }
	public static void SetBool (string key, bool value) { Set (key, value); }
	public static string GetString (string key, string defaultValue) { return Get (key, defaultValue); }
	public static void SetString (string key, string value) { Set (key, value); }

	/// <summary>
	/// A missing key leaves current null, and null plus handler is just handler; adding the same
	/// handler twice makes it run twice per write.
	/// </summary>
	public static void AddIntValueChangedHandler (string key, UserData.OnIntValueChanged handler) {
		UserData.OnIntValueChanged current;
		handlers.TryGetValue (key, out current);
		handlers[key] = current + handler;
	}

	/// <summary>
	/// Needed after values are written with SecurityPlayerPrefs.SetRawValue.
	/// </summary>
	public static void ClearCache () {
		cache.Clear ();
	}

	/// <summary>
	/// Deletes every stored value and the cache but keeps registered handlers, and runs none of
	/// them.
	/// </summary>
	public static void Reset () {
		SecurityPlayerPrefs.DeleteAll ();
		cache.Clear ();
	}

	/// <summary>
	/// Also passed as the user id when a reward video is shown.
	/// </summary>
	public static string GetUniqueID () {
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// Two-letter code of the region in the current system settings, e.g. "US"; no location lookup
	/// is made.
	/// </summary>
	public static string GetCountryCode () {
		return System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
	}

	/// <summary>
	/// Six hex digits from a hash of the unique id, the same on every start.
	/// </summary>
	public static string GetUniqueCode () {
		// Convert.ToHexString writes uppercase digits, so the first three bytes of the MD5 digest
		// become six characters from 0-9 and A-F.
		byte[] hash = System.Security.Cryptography.MD5.HashData (System.Text.Encoding.UTF8.GetBytes (GetUniqueID ()));
		return System.Convert.ToHexString (hash, 0, 3);
	}
}
