/*
 * Wraps an ad SDK behind a lazily found or created singleton that survives scene loads. It loads
 * and shows rewarded videos and interstitials and passes their results to caller delegates.
 * InitMVSDK starts the SDK and begins loading the reward video, which must be ready before
 * ShowRewardAds shows anything. The SDK callbacks are static fields assigned with "=", so each
 * setup replaces the handlers of the one before. GetSign hashes the app id and key together.
 */
using UnityEngine;
using AssemblyCSharpMVpass;
using System.Security.Cryptography;
using System.Text;

public class MVManager : MonoBehaviour {
	private static MVManager _instance;
	public static MVManager Instance {
		get {
			// Unity's overloaded bool test treats a destroyed instance as false, so it is looked
			// up or created again.
			if (!_instance) {
				_instance = FindObjectOfType(typeof(MVManager)) as MVManager;
				if (!_instance) {
					_instance = new GameObject().AddComponent<MVManager>();
					_instance.gameObject.name = _instance.GetType().Name;
				}
				// DontDestroyOnLoad on the component keeps its whole GameObject across scene
				// loads.
				DontDestroyOnLoad(_instance);
			}
			return _instance;
		}
	}

	// 奖励广告条
	public static string MV_UNIT_ID_REWARD = "YOUR_MV_REWARD_UNIT_ID";
	public static string MV_REWARD_ID = "YOUR_MV_REWARD_ID";

	// 插屏广告
	public static string MV_UNIT_ID_FULL_RESURT = "YOUR_MV_RESULT_UNIT_ID";
	public static string MV_UNIT_ID_FULL_RESUME = "YOUR_MV_RESUME_UNIT_ID";
	public static string MV_UNIT_ID_FULL_FREE_FIVE_ROLLS = "YOUR_MV_FREE_FIVE_ROLLS_UNIT_ID";

	private const string MVSDKAppIDForiOS = "YOUR_MV_APP_ID";
	private const string MVSDKApiKeyForiOS = "YOUR_MV_API_KEY";

	const string API_REQUEST_URL = "http://net.rayjump.com/openapi/ads";

	private MVInterstitialUnity interstitialAd;


	public void InitMVSDK () {
		string appId = null;
		string apikey = null;
		string packageId = null;
		MVUnity.InitMVSDKInUnity (appId, apikey, packageId);

		LoadRewardAds ();
	}


	public void InitBanner () {
	}

	public delegate void OnVideoFinished(string _placement, string _state);
	public delegate void OnVideoDissmissed();

	/// <summary>
	/// Static, set by ShowRewardAds and read by the dismiss callback; each later show replaces
	/// both.
	/// </summary>
	private static OnVideoFinished onVideoFinished_;
	private static OnVideoDissmissed onVideoDismissed_;

	public delegate void OnFinishedIntersitialAds();
	/// <summary>
	/// Creates a new interstitial on every call and shows it as soon as it loads; the optional
	/// callback runs on a successful show, not when the ad closes.
	/// </summary>
	public void ShowInterstitial(string _unit_id, OnFinishedIntersitialAds _on_video_finished = null) {
        interstitialAd = new MVInterstitialUnity();
		interstitialAd.InitInterstitialInUnity(_unit_id, MVAdCategory.MVAdCategoryAll);

		if (interstitialAd != null) {
			// These handlers are static, so a second call before the first ad loads overwrites
			// them, and the load handler shows whatever interstitialAd holds then.
			MVInterstitialUnity.InterstitialAdDidLoad = () => {
				Debug.Log ("InterstitialAdDidLoad");

                interstitialAd.ShowInterstitialInUnity();
			};

			MVInterstitialUnity.InterstitialAdDidFailWithError = (error) => {
				Debug.Log("InterstitialAdDidFailWithError:   " + error);
			};

			MVInterstitialUnity.InterstitialAdShowSuccess = () => {
				Debug.Log ("InterstitialAdShowSuccess");

				if (_on_video_finished != null) {
					_on_video_finished();
				}
			};

			MVInterstitialUnity.InterstitialAdShowFailed = (error) => {
				Debug.Log("InterstitialAdShowFailed:   " + error);
			};

			MVInterstitialUnity.InterstitialAdDidClick = () => {
				Debug.Log("InterstitialAdDidClick");
			};

			MVInterstitialUnity.InterstitialAdDidClosed = () => {
				Debug.Log("InterstitialAdDidClosed");
			};

            // Loading starts only after every handler is assigned, so the load result finds its
            // handler already in place.
            interstitialAd.LoadInterstitialInUnity();
		}
	}

	/// <summary>
	/// Registers handlers that only log the load result, then requests the reward video;
	/// isRewardAdsReady reports when it can be shown.
	/// </summary>
	public void LoadRewardAds () {
		MVRewardAdsUnity.RewardWallAdDidLoad = (unitId) => {

			Debug.Log("RewardWallAdDidLoad unitId:" + unitId);
		};

		MVRewardAdsUnity.RewardWallAdDidFailWithError = (unitId, error) => {
			Debug.Log("RewardWallAdDidFailWithError:  " + error);
		};

        MVRewardAdsUnity.LoadVideoInUnity(MV_UNIT_ID_REWARD);
    }

    public bool isRewardAdsReady()
    {
        return MVRewardAdsUnity.IsVideoReadyToPlayInUnity(MV_UNIT_ID_REWARD);
    }

	/// <summary>
	/// When the video is not ready this returns at once and calls neither delegate; otherwise it
	/// stores both delegates and shows the video for the device's unique id.
	/// </summary>
	public void ShowRewardAds(OnVideoFinished _on_video_finished, OnVideoDissmissed _on_video_dissmissed) {
		if (!MVRewardAdsUnity.IsVideoReadyToPlayInUnity(MV_UNIT_ID_REWARD)) {
			return;
		}

		onVideoFinished_ = _on_video_finished;
		onVideoDismissed_ = _on_video_dissmissed;

		MVRewardAdsUnity.RewardWallAdShowSuccess = (unitId) => {
			Debug.Log("RewardWallAdShowSuccess unitId:" + unitId);
		};

		MVRewardAdsUnity.RewardWallAdShowFailed = (unitId, error) => {
			Debug.Log("RewardWallAdShowFailed:  " + error);
		};

		MVRewardAdsUnity.RewardWallAdDidClick = (unitId) => {
			Debug.Log("RewardWallAdDidClick,unitId:" + unitId);
		};

		// The finish callback runs only for a video watched to the end (converted); the dismiss
		// callback runs either way, and the reward info is only logged.
		MVRewardAdsUnity.RewardWallOnVideoAdDismissed = (unitId, converted, rewardInfo) => {
			Debug.Log("RewardWallOnVideoAdDismissed " + unitId + ":" + converted + "/" + rewardInfo);
			if (converted && onVideoFinished_ != null)
				onVideoFinished_(unitId, string.Empty);
			// A null dismiss delegate returns here, which also skips the reward log below.
			if (onVideoDismissed_ == null)return;
			onVideoDismissed_();

			if (converted && rewardInfo != null)
			{
				Debug.Log ("rewardInfo " + rewardInfo.rewardName + "/" + rewardInfo.rewardAmount);
			}
		};

		MVRewardAdsUnity.ShowVideoInUnity(MV_UNIT_ID_REWARD, MV_REWARD_ID, UserDataManager.GetUniqueID());
	}


	/// <summary>
	/// Gives the MD5 of the app id followed by the API key, as lowercase hex.
	/// </summary>
	public static string GetSign(){
		string md5 = MD5Hash(MVSDKAppIDForiOS + MVSDKApiKeyForiOS);
		return md5;
	}

	public static string MD5Hash(string input) 
	{ 
		StringBuilder hash = new StringBuilder(); 
		MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider(); 
		byte[] bytes = md5provider.ComputeHash(new UTF8Encoding().GetBytes(input)); 

		for (int i = 0; i < bytes.Length; i++) 
		{ 
			// "x2" writes each byte as two lowercase hex digits, so the 16-byte digest becomes 32
			// characters.
			hash.Append(bytes[i].ToString("x2")); 
		} 
		return hash.ToString(); 
	}
}
