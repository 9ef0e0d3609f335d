/*
 * Shows one native ad from the MV SDK as an icon, a title and call-to-action text on a UI panel.
 * InitMVNativeAds creates the native ad object once with an icon-only template of 10 ads, and
 * every call then goes through LoadAd, which installs the SDK's static callbacks and requests ads.
 * When ads arrive, the first campaign fills the texts and starts the icon download, and OnGUI
 * copies the resulting sprite into iconImage. PreloadNativeAds is separate and uses a one-ad
 * big-image template.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using AssemblyCSharpMVpass;
using System.Collections;

public class MVBanner : MonoBehaviour {
    //{{UI_INSPECTOR_FIELD_ARG
    public Text title;
    public Text InstallButtonText;
    public Image panel;
    public Image iconImage;
    //}}UI_INSPECTOR_FIELD_ARG


    MVCampaign campaignForCurrentAdView;


    public Sprite IconImage {
        get;
        private set;
    }
    string unitId = "YOUR_MV_UNIT_ID";
    string fbPlacementId = string.Empty;
    public RectTransform obj_button_rect_;


    MVButton coverViewButtonForiOS;

    MVNativeAdsUnity nativeAd;


    /// <summary>
    /// The object starts inactive, and NativeAdDidLoad activates panel.
    /// </summary>
    void Start() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on every GUI pass, so a sprite finished by LoadIconImage appears without a callback.
    /// </summary>
    void OnGUI() {
        if (this.nativeAd != null && this.IconImage != null) {
            iconImage.sprite = this.IconImage;
        }
    }

    //ONLY  USED FOR IOS
    private void DrawMVButtonJustForiOS() {
        // Scale is the rect size over 128, so a 256 by 64 rect gives (2, 0.5). The position is
        // fixed, and Color.clear leaves the button invisible over the panel.
        float x = obj_button_rect_.rect.position.x;
        float  y = obj_button_rect_.rect.position.y;
        float   w = obj_button_rect_.rect.width;
        float  h = obj_button_rect_.rect.height;
        Vector3 Pos = new Vector3(610f, -65f, 0.0f);
        Vector2 scale = new Vector2(w / 128.0f, h / 128.0f);
        coverViewButtonForiOS = new MVButton();
        coverViewButtonForiOS.DrawMVButton(panel.transform, Pos, scale, Color.clear);
        coverViewButtonForiOS.Touched = (campaign) => {
            Debug.Log("coverViewButtonForiOS  Tapped");
        };
    }


    //------------------MV or TG  AD FUNCTION---------------------------
    bool is_init_ = false;

    /// <summary>
    /// After the first call, only LoadAd runs again.
    /// </summary>
    public void InitMVNativeAds() {
        if (is_init_) {
            LoadAd();
            return;
        }
        is_init_ = true;
        int nums = 10;
        bool is_auto_cache = false;
        MVAdCategory adCategory = MVAdCategory.MVAD_CATEGORY_GAME;
        MVTemplate bannerTemplate = new MVTemplate {
            templateType = MVAdTemplateType.MVAD_TEMPLATE_ONLY_ICON,
            adsNum = nums
        };
        MVTemplate[] templates = { bannerTemplate }; //templates for load.
        //init native ad in unity
        nativeAd = new MVNativeAdsUnity();
        nativeAd.InitNativeAdsInUnity(unitId, fbPlacementId, nums, is_auto_cache, adCategory, templates);
        nativeAd.AddAdsTappedCallBackForiOS();
        Debug.Log("MVNativeAdsUnity Init");
        LoadAd();
    }

    private static TextureFormat imageFormatRGBA32() {
        return TextureFormat.RGBA32;
    }

    /// <summary>
    /// The callbacks are static fields on MVNativeAdsUnity, so each call replaces any handlers set
    /// before. Nothing happens until InitMVNativeAds has created nativeAd.
    /// </summary>
    public void LoadAd() {
        if (nativeAd != null) {
            MVNativeAdsUnity.NativeAdDidLoad = (campaigns) => {
                panel.gameObject.SetActive(true);
                Debug.Log("NativeAdDidLoad");
                // Only the first campaign is used. An empty array shows the panel with its
                // previous text.
                if (campaigns.Length > 0) {
                    var campaign = campaigns[0];
                    this.campaignForCurrentAdView = campaign;
                    //load img for icon 
                    this.StartCoroutine(LoadIconImage(campaign.iconUrl));
                    this.title.text = campaign.appName;
                    this.InstallButtonText.text = campaign.adCall;
                    string campaignJsonString = JsonUtility.ToJson(campaign);
                    Debug.Log("Native ad DK:" + campaignJsonString);
                    if (nativeAd.nativeAdManager != System.IntPtr.Zero) {
                        Debug.Log("NativeAdDidLoad BEFORE CAMPAGIN");
                        // The iOS tap button is made on the first load that has a native ad manager.
                        if (coverViewButtonForiOS == null)
                            DrawMVButtonJustForiOS();
                        coverViewButtonForiOS.RegistCampaign(nativeAd.nativeAdManager, campaignJsonString);
                    }
                }
            };
            MVNativeAdsUnity.NativeAdDidFailWithError = (error) => {
                Debug.Log("Native ad failed to load with error: " + error);
            };
            MVNativeAdsUnity.NativeAdDidClick = (campaign) => {
                Debug.Log("Ad Clicked: " + "campaignId:" + campaign.adId);
            };
            MVNativeAdsUnity.NativeAdClickUrlWillStartToJump = (clickUrl) => {
                Debug.Log("OnAdClickUrlWillStartToJumpCallBack.");
            };
            MVNativeAdsUnity.NativeAdClickUrlWillDidToJump = (clickUrl) => {
                Debug.Log("OnAdClickUrlWillDidToJumpCallBack.");
            };
            MVNativeAdsUnity.NativeAdClickUrlWillDidToJumpError = (finalUrl, error) => {
                Debug.Log("OnAdClickUrlWillDidToJumpErrorCallBack.");
            };

            this.nativeAd.LoadNativeAdsInUnity();
            Debug.Log("Native ad loading...\n");
        }
    }


    /// <summary>
    /// A null url does nothing. The 4 by 4 texture is only a start: LoadImageIntoTexture resizes it
    /// to the downloaded image, and the sprite spans that full size with a centred pivot.
    /// </summary>
    public IEnumerator LoadIconImage(string url) {
        if (url != null) {
            Texture2D texture = new Texture2D(4, 4, imageFormatRGBA32(), false);
            WWW www = new WWW(url);
            yield return www;
            www.LoadImageIntoTexture(texture);
            // A failed download keeps the icon it had; a new one replaces the old texture and sprite.
            if (texture && string.IsNullOrEmpty(www.error)) {
                if (this.IconImage != null) {
                    Destroy(this.IconImage.texture);
                    Destroy(this.IconImage);
                }
                this.IconImage = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            // The request is disposed whatever the outcome of the download.
            www.Dispose();
        }
    }

    /// <summary>
    /// Works without nativeAd or InitMVNativeAds, and calls the SDK's static preload for one
    /// big-image ad.
    /// </summary>
    public void PreloadNativeAds() {
        bool is_auto_cache = false;
        MVAdCategory adCategory = MVAdCategory.MVAD_CATEGORY_GAME;
        MVTemplate bannerTemplate = new MVTemplate {
            templateType = MVAdTemplateType.MVAD_TEMPLATE_BIG_IMAGE,
            adsNum = 1
        };
        MVTemplate[] templates = { bannerTemplate };
        MVUnity.PreloadNativeAdsInUnity(unitId, fbPlacementId, is_auto_cache, adCategory, templates);
    }
}
