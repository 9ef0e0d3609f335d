/*
 * Drives Google Mobile Ads for one bottom banner, four interstitial slots addressed by the HOUSE,
 * QUIT, VIDEO and BATTLE constants, and the shared rewarded video. Awake calls Init, which builds
 * the banner, hooks the rewarded-video events and starts loading, then initialises each
 * interstitial. Opening an interstitial or video pauses game audio through AnimSound, and closing
 * one resumes it and stamps LastTime with Time.time. Per-show callbacks are cleared after they
 * run.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using UnityEngine;

public class AdMob : SSingleton<AdMob>
{
	/// <summary>
	/// One interstitial ad unit. Init must run before Show, IsLoaded or Load, because Init creates
	/// the ad object they use.
	/// </summary>
	public class Interstitial
	{
		private InterstitialAd interstitial;

		/// <summary>
		/// While this is set, OnAdLoaded shows the ad as soon as it arrives. Show sets it when no
		/// ad is ready, and OnAdOpening clears it.
		/// </summary>
		private bool showOnLoad;

		private string id;

		private Action callback;

		/// <summary>
		/// Keeps Load from sending a second request. It is cleared when a load succeeds or fails.
		/// </summary>
		private bool isLoading;

		public bool IsOpened
		{
			get;
			private set;
		}

		public Interstitial(string id)
		{
			this.id = id;
		}

		public void Init()
		{
			IsOpened = false;
			interstitial = new InterstitialAd(id);
			interstitial.OnAdLoaded += delegate(object sender, EventArgs e)
			{
				UnityEngine.Debug.LogFormat("Interstitial [{0}] : OnAdLoaded", id);
				if (showOnLoad)
				{
					interstitial.Show();
				}
				isLoading = false;
			};
			interstitial.OnAdOpening += delegate(object sender, EventArgs e)
			{
				UnityEngine.Debug.LogFormat("Interstitial [{0}] : OnAdOpening", id);
				showOnLoad = false;
				IsOpened = true;
				Instance.Sound(false);
			};
			interstitial.OnAdFailedToLoad += delegate(object sender, AdFailedToLoadEventArgs e)
			{
				UnityEngine.Debug.LogFormat("Interstitial [{0}] : OnAdFailedToLoad", id);
				isLoading = false;
			};
			// Requests the next ad at once so a later Show may find it ready, and sets isLoading
			// so Load sends no duplicate. The callback is cleared so it runs once per show.
			interstitial.OnAdClosed += delegate(object sender, EventArgs e)
			{
				UnityEngine.Debug.LogFormat("Interstitial [{0}] : OnAdClosed", id);
				IsOpened = false;
				Instance.Sound(true);
				isLoading = true;
				interstitial.LoadAd(GetAdRequest());
				if (callback != null)
				{
					callback();
					callback = null;
				}
				Instance.LastTime = Time.time;
            };
		}

		/// <summary>
		/// Returns true only when the ad was shown at once. False means it appears when the pending
		/// load finishes. The callback replaces any earlier one not yet run.
		/// </summary>
		public bool Show(Action callback)
		{
			this.callback = callback;
			if (interstitial.IsLoaded())
			{
				interstitial.Show();
				return true;
			}
			showOnLoad = true;
			interstitial.LoadAd(GetAdRequest());
			return false;
		}

		public bool IsLoaded()
		{
			return interstitial.IsLoaded();
		}

		public void Load()
		{
			if (!isLoading)
			{
				isLoading = true;
				interstitial.LoadAd(GetAdRequest());
			}
		}
	}

	public delegate void OnVideoFinished(bool success);

	public const int HOUSE = 0;

	public const int QUIT = 1;

	public const int VIDEO = 2;

	public const int BATTLE = 3;

	/// <summary>
	/// Indexed by the four constants above. Any other index throws IndexOutOfRangeException.
	/// </summary>
	private Interstitial[] interstitials = new Interstitial[4]
	{
		new Interstitial("YOUR_ADMOB_INTERSTITIAL_HOUSE_UNIT_ID"),
		new Interstitial("YOUR_ADMOB_INTERSTITIAL_QUIT_UNIT_ID"),
		new Interstitial("YOUR_ADMOB_INTERSTITIAL_VIDEO_UNIT_ID"),
		new Interstitial("YOUR_ADMOB_INTERSTITIAL_BATTLE_UNIT_ID")
	};

	private BannerView BannerBottom;

	private bool bannerInit;

	private bool bannerLoaded;

	private bool bannerShowOnLoad;

	private bool showVideo;

	private OnVideoFinished onVideoFinished;

	private Action onVideoLoaded;

	private Action onVideoStarted;

	private bool mute;

    public float LastTime { get; set; }

	public bool IsBannerBottomLoaded => bannerLoaded;

    /// <summary>
    /// Sends IgaworksManager events before showing. QUIT and BATTLE bump a counter on
    /// UserData.Current and report only at counts 1, 5 and 10, so the fifth QUIT call reports
    /// AD_full_resume_quit_5 and the sixth reports nothing. The counters rise even when no ad is
    /// ready.
    /// </summary>
    public bool ShowInterstitial(int index, Action callback = null)
    {
        switch (index)
        {
            case HOUSE:
                IgaworksManager.FirstTimeExperience("AD_house");
                IgaworksManager.Retention("AD_house");
                break;
            case QUIT:
                UserData.Current.InterstitialCount++;
                switch (UserData.Current.InterstitialCount)
                {
                    case 1:
                        IgaworksManager.Retention("AD_full_resume_quit_1");
                        break;
                    case 5:
                        IgaworksManager.Retention("AD_full_resume_quit_5");
                        break;
                    case 10:
                        IgaworksManager.Retention("AD_full_resume_quit_10over");
                        break;
                }
                break;
            case BATTLE:
                UserData.Current.PvpInterCount++;
                switch (UserData.Current.PvpInterCount)
                {
                    case 1:
                        IgaworksManager.FirstTimeExperience("AD_full_win_1");
                        IgaworksManager.Retention("AD_full_win_1");
                        break;
                    case 5:
                        IgaworksManager.Retention("AD_full_win_5");
                        break;
                    case 10:
                        IgaworksManager.Retention("AD_full_win_10over");
                        break;
                }
                break;
        }
        return interstitials[index].Show(callback);
	}

	public bool InterstitialIsLoaded(int index)
	{
		return interstitials[index].IsLoaded();
	}

	public bool InterstitialIsOpened()
	{
		for (int i = 0; i < interstitials.Length; i++)
		{
			if (interstitials[i].IsOpened)
			{
				return true;
			}
		}
		return false;
	}

    public bool InterstitialIsOpened(int index)
    {
        return interstitials[index].IsOpened;
    }

	public void LoadInterstitial(int index)
    {
        interstitials[index].Load();
    }

	private static AdRequest GetAdRequest()
	{
		return new AdRequest.Builder().Build();
    }

	public bool IsVideoLoaded => RewardBasedVideoAd.Instance.IsLoaded();

    public bool IsVideoLoading { get; private set; }

    public bool IsVideoClosed { get; private set; }


    public void AddOnVideoLoaded(Action callback)
	{
		onVideoLoaded += callback;
	}

	private void Awake()
	{
		Init();
		SSingleton<AdMob>._instance = this;
    }

	public void Init()
	{
		InitBanner();
		InitRewardVideo();
		for (int i = 0; i < interstitials.Length; i++)
		{
			interstitials[i].Init();
		}
	}

	/// <summary>
	/// Sends a request only while IsVideoClosed is true. ShowVideo clears it when showing a ready
	/// video and OnAdClosed sets it again, so no load goes out while that video plays.
	/// </summary>
	public void LoadVideo()
	{
		if (IsVideoClosed)
		{
			UnityEngine.Debug.LogFormat("LoadVideo {0}", IsVideoClosed);
			IsVideoLoading = true;
			RewardBasedVideoAd.Instance.LoadAd(GetAdRequest(), "YOUR_ADMOB_REWARDED_VIDEO_UNIT_ID");
		}
	}

	private void InitRewardVideo()
	{
		IsVideoClosed = true;
		RewardBasedVideoAd instance = RewardBasedVideoAd.Instance;
		// A waiting ShowVideo takes the loaded video at once. Otherwise onVideoLoaded listeners
		// run, and since they are never cleared they fire on every such load.
		instance.OnAdLoaded += delegate
		{
			IsVideoLoading = false;
			UnityEngine.Debug.LogFormat("Reward Video : OnAdLoaded Show={0}", showVideo);
			if (showVideo)
			{
				showVideo = false;
				RewardBasedVideoAd.Instance.Show();
			}
            else if (onVideoLoaded != null)
            {
                onVideoLoaded();
            }
		};
		instance.OnAdFailedToLoad += delegate
		{
			IsVideoLoading = false;
			UnityEngine.Debug.Log("Reward Video : OnAdFailedToLoad");
			// A failed load resolves any waiting caller with false, drops its pending show and then
			// retries loading.
			showVideo = false;
			if (onVideoFinished != null)
			{
				onVideoFinished(false);
				onVideoFinished = null;
			}
			LoadVideo();
		};
		instance.OnAdOpening += delegate
		{
			UnityEngine.Debug.Log("Reward Video : OnAdOpening");
			showVideo = false;
			StartCoroutine(AnimSound(isOn: false));
		};
		instance.OnAdStarted += delegate
		{
			UnityEngine.Debug.Log("Reward Video : OnAdStarted");
			if (onVideoStarted != null)
			{
				onVideoStarted();
			}
			onVideoStarted = null;
		};
		// Clears the callback so the OnAdClosed that follows cannot also report failure.
		instance.OnAdRewarded += delegate
		{
			UnityEngine.Debug.Log("Reward Video : OnAdRewarded");
			if (onVideoFinished != null)
			{
				onVideoFinished(true);
				onVideoFinished = null;
			}
		};
		// Reports false only if no reward came first. IsVideoClosed is set before LoadVideo so the
		// next video can be requested.
		instance.OnAdClosed += delegate
		{
			UnityEngine.Debug.Log("Reward Video : OnAdClosed");
			if (onVideoFinished != null)
			{
				onVideoFinished(false);
				onVideoFinished = null;
			}
			IsVideoClosed = true;
			Instance.LastTime = Time.time;
			StartCoroutine(AnimSound(isOn: true));
			ShowBanner();
			LoadVideo();
			GamePanel.Instance.AutoRoll();
		};
		instance.OnAdLeavingApplication += delegate
		{
			UnityEngine.Debug.Log("Reward Video : OnAdLeavingApplication");
		};
		LoadVideo();
    }

	public void Sound(bool isOn)
	{
		StartCoroutine(AnimSound(isOn));
	}

	/// <summary>
	/// Waits for the end of the frame, then acts. Pausing saves SoundManager's mute setting before
	/// forcing mute, and resuming writes the saved value back, so a player who had muted stays
	/// muted.
	/// </summary>
	private IEnumerator AnimSound(bool isOn)
	{
		yield return new WaitForEndOfFrame();
		UnityEngine.Debug.LogFormat("AnimSound {0}", isOn);
		if (isOn)
		{
			SSingleton<SoundManager>.Instance.Mute = mute;
			UnityEngine.Camera.main.GetComponent<AudioSource>().UnPause();
		}
		else
		{
			mute = SSingleton<SoundManager>.Instance.Mute;
			SSingleton<SoundManager>.Instance.Mute = true;
			UnityEngine.Camera.main.GetComponent<AudioSource>().Pause();
		}
	}

	/// <summary>
	/// Device models containing SM-G906 get fixed coordinates instead of the bottom anchor. Unless
	/// a show is pending, the banner is hidden right after its request, so it stays hidden until
	/// ShowBanner.
	/// </summary>
	public void InitBanner()
	{
		if (SystemInfo.deviceModel.Contains("SM-G906"))
		{
			BannerBottom = new BannerView("YOUR_ADMOB_BANNER_UNIT_ID", AdSize.Banner, 20, 590);
		}
		else
		{
			BannerBottom = new BannerView("YOUR_ADMOB_BANNER_UNIT_ID", AdSize.Banner, AdPosition.Bottom);
		}
		BannerBottom.OnAdLoaded += delegate
		{
			bannerLoaded = true;
			bannerInit = true;
			if (bannerShowOnLoad)
			{
				BannerBottom.Show();
			}
		};
		// Retries one second later. Setting bannerShowOnLoad makes a successful retry show the
		// banner.
		BannerBottom.OnAdFailedToLoad += delegate(object sender, AdFailedToLoadEventArgs e)
		{
			bannerShowOnLoad = true;
			UnityEngine.Debug.Log(e.Message);
			StartCoroutine(DelayedBannerLoading());
		};
		BannerBottom.LoadAd(GetAdRequest());
		if (!bannerShowOnLoad)
		{
			BannerBottom.Hide();
		}
	}

	private IEnumerator DelayedBannerLoading()
	{
		yield return new WaitForSeconds(1f);
		if (!bannerLoaded)
		{
			BannerBottom.LoadAd(GetAdRequest());
		}
	}

	/// <summary>
	/// A banner that never loaded is destroyed and rebuilt, with bannerShowOnLoad already set so
	/// the new one shows once it loads.
	/// </summary>
	public void ShowBanner()
	{
		bannerShowOnLoad = true;
		if (!bannerInit)
		{
			BannerBottom.Destroy();
			InitBanner();
		}
		else
		{
			BannerBottom.Show();
		}
	}

	/// <summary>
	/// Clearing the flag keeps a load still in flight from showing the banner.
	/// </summary>
	public void HideBanner()
	{
		bannerShowOnLoad = false;
		if (bannerInit)
		{
			BannerBottom.Hide();
		}
	}

	/// <summary>
	/// A previous caller still waiting is told false first. Without a ready video, showVideo makes
	/// OnAdLoaded show it, but LoadVideo requests one only if IsVideoClosed is true.
	/// </summary>
	public void ShowVideo(Action onVideoStarted, OnVideoFinished onVideoFinished)
	{
		UnityEngine.Debug.LogFormat("ShowVideo {0}", IsVideoLoaded);
		if (this.onVideoFinished != null)
		{
			this.onVideoFinished(false);
		}
		this.onVideoStarted = onVideoStarted;
		this.onVideoFinished = onVideoFinished;
		if (IsVideoLoaded)
		{
			IsVideoClosed = false;
			RewardBasedVideoAd.Instance.Show();
		}
		else
		{
			showVideo = true;
			LoadVideo();
		}
	}

	public void ShowVideo(OnVideoFinished onVideoFinished)
	{
		ShowVideo(null, onVideoFinished);
	}
}
