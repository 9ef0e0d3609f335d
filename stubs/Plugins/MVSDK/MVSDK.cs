// Stand-in for the MV (Mobvista) ad SDK: loads succeed at once, a native load gives one stand-in campaign, shows succeed and close.
using System;
using UnityEngine;

namespace MVCoverAdverties
{
}

namespace AssemblyCSharpMVpass
{
    public enum MVAdCategory
    {
        MVAdCategoryAll,
        MVAD_CATEGORY_GAME
    }

    public enum MVAdTemplateType
    {
        MVAD_TEMPLATE_BIG_IMAGE,
        MVAD_TEMPLATE_ONLY_ICON
    }

    public class MVTemplate
    {
        public MVAdTemplateType templateType;
        public int adsNum;
    }

    [Serializable]
    public class MVCampaign
    {
        public string adId;
        public string appName;
        public string adCall;
        public string iconUrl;
    }

    public class MVRewardInfo
    {
        public string rewardName;
        public int rewardAmount;
    }

    public static class MVUnity
    {
        public static void InitMVSDKInUnity(string appId, string apiKey, string packageId)
        {
            Debug.Log("MV SDK init (stand-in)");
        }

        public static void PreloadNativeAdsInUnity(string unitId, string fbPlacementId, bool autoCache, MVAdCategory category, MVTemplate[] templates)
        {
            Debug.Log("MV SDK preload native ads " + unitId + " (stand-in)");
        }
    }

    /// <summary>
    /// The tap button of the iOS native ad view; nothing is drawn.
    /// </summary>
    public class MVButton
    {
        public Action<MVCampaign> Touched;

        public void DrawMVButton(Transform parent, Vector3 position, Vector2 scale, Color color)
        {
        }

        public void RegistCampaign(IntPtr nativeAdManager, string campaignJson)
        {
        }
    }

    public class MVNativeAdsUnity
    {
        public static Action<MVCampaign[]> NativeAdDidLoad;
        public static Action<string> NativeAdDidFailWithError;
        public static Action<MVCampaign> NativeAdDidClick;
        public static Action<string> NativeAdClickUrlWillStartToJump;
        public static Action<string> NativeAdClickUrlWillDidToJump;
        public static Action<string, string> NativeAdClickUrlWillDidToJumpError;

        /// <summary>
        /// Zero: there is no native (iOS) ad manager.
        /// </summary>
        public IntPtr nativeAdManager;

        public void InitNativeAdsInUnity(string unitId, string fbPlacementId, int adsNum, bool autoCache, MVAdCategory category, MVTemplate[] templates)
        {
        }

        public void AddAdsTappedCallBackForiOS()
        {
        }

        /// <summary>
        /// One campaign without an icon URL, so no image is fetched.
        /// </summary>
        public void LoadNativeAdsInUnity()
        {
            MVCampaign campaign = new MVCampaign { adId = "1", appName = "Stand-in ad", adCall = "Install" };
            if (NativeAdDidLoad != null)
                NativeAdDidLoad(new MVCampaign[] { campaign });
        }
    }

    public class MVInterstitialUnity
    {
        public static Action InterstitialAdDidLoad;
        public static Action<string> InterstitialAdDidFailWithError;
        public static Action InterstitialAdShowSuccess;
        public static Action<string> InterstitialAdShowFailed;
        public static Action InterstitialAdDidClick;
        public static Action InterstitialAdDidClosed;

        public void InitInterstitialInUnity(string unitId, MVAdCategory category)
        {
        }

        public void LoadInterstitialInUnity()
        {
            if (InterstitialAdDidLoad != null)
                InterstitialAdDidLoad();
        }

        /// <summary>
        /// Success and closed fire back to back with no ad drawn, whereas a real interstitial
        /// closes only when the player dismisses it.
        /// </summary>
        public void ShowInterstitialInUnity()
        {
            if (InterstitialAdShowSuccess != null)
                InterstitialAdShowSuccess();
            if (InterstitialAdDidClosed != null)
                InterstitialAdDidClosed();
        }
    }

    /// <summary>
    /// A unit is ready once loaded; a shown video succeeds and is dismissed converted.
    /// </summary>
    public static class MVRewardAdsUnity
    {
        public static Action<string> RewardWallAdDidLoad;
        public static Action<string, string> RewardWallAdDidFailWithError;
        public static Action<string> RewardWallAdShowSuccess;
        public static Action<string, string> RewardWallAdShowFailed;
        public static Action<string> RewardWallAdDidClick;
        public static Action<string, bool, MVRewardInfo> RewardWallOnVideoAdDismissed;

        private static readonly System.Collections.Generic.HashSet<string> loaded = new System.Collections.Generic.HashSet<string>();

        public static void LoadVideoInUnity(string unitId)
        {
            loaded.Add(unitId);
            if (RewardWallAdDidLoad != null)
                RewardWallAdDidLoad(unitId);
        }

        public static bool IsVideoReadyToPlayInUnity(string unitId)
        {
            return loaded.Contains(unitId);
        }

        public static void ShowVideoInUnity(string unitId, string rewardId, string userId)
        {
            if (!loaded.Contains(unitId))
            {
                if (RewardWallAdShowFailed != null)
                    RewardWallAdShowFailed(unitId, "not loaded");
                return;
            }
            if (RewardWallAdShowSuccess != null)
                RewardWallAdShowSuccess(unitId);
            // The video is always reported as converted, with one unit named after rewardId,
            // whatever the player would have done.
            if (RewardWallOnVideoAdDismissed != null)
                RewardWallOnVideoAdDismissed(unitId, true, new MVRewardInfo { rewardName = rewardId, rewardAmount = 1 });
        }
    }
}
