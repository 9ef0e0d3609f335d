/*
 * Drives the loading screen: it starts analytics, payment and push services, checks the server
 * version, signs the user in as a guest or through Google Play, then loads the Main scene while
 * filling a progress bar. Control runs Start, CheckVersion, Init, then OnFBInit. From there it
 * goes either straight to Login or through a Google Play connect whose result handler calls Login.
 * Login's server callback starts AnimLoading. The chosen sign-in type is kept in loginType until
 * Login copies it into UserData.Current. Each network step that finds no connection shows a popup
 * whose callback retries that same step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Belbevio;


public class LoadingPanel : MonoBehaviour
{
    public Slider barLoading;

    public GameObject buttons;
    public GameObject btnGoogle;
    public GameObject btnFacebook;
    public Text txtLoading;

    public delegate void EventHandler();

    /// <summary>
    /// Static, so its subscribers outlive this panel; it is raised when a push is opened and once
    /// from Start.
    /// </summary>
    public static event EventHandler onNotification;

    /// <summary>
    /// Set by the first AnimLoading run so that later runs return without loading the scene again.
    /// </summary>
    private bool isLoading;
    public static bool IsLogout
    {
        get; set;
    }
    /// <summary>
    /// Sign-in type picked by OnFBInit, OnBtnClicked or OnGoogleConnectionResult; Login writes it
    /// to UserData.Current before and after the server call.
    /// </summary>
    private int loginType;

    private void Awake()
    {
        Debug.Log("DK: " + IsLogout);
        barLoading.value = 0.0f;
        buttons.SetActive(false);
        OneWayManager.Init();
        IgaworksManager.Init();
        string userID = UserDataManager.GetUniqueID();
        string name = UserDataManager.GetCountryCode() + UserDataManager.GetUniqueCode();
        XsollaConnector.Instance.SetUserInfomation(userID, name, string.Empty, string.Empty, string.Empty);
        XsollaConnector.Instance.Init("YOUR_XSOLLA_PROJECT_ID",//This is ID Project
        "YOUR_XSOLLA_SECRET_KEY",//This is Secret Key
        0,"YOUR_XSOLLA_API_KEY",true,delegate (XsollaConnector.eXsollaInitResult result)
        {
            Debug.Log("XSolla result:" + result);
        });
        // Static event handlers survive scene loads, so subscribers left from an earlier visit are
        // dropped here.
        LoadingPanel.onNotification = null;
        // -1 is SleepTimeout.NeverSleep, which keeps the screen on during loading.
        Screen.sleepTimeout = -1;
    }

    private void Start()
    {
        Debug.Log("DK: " + IsLogout);
        // Starts the chain that ends in sign-in and scene loading; every later step runs from its
        // callbacks.
        CheckVersion();
        btnFacebook.SetActive(false);

        IgaworksManager.StartSession();
        IgaworksManager.FirstTimeExperience("BI", string.Empty);
        IgaworksManager.Retention("BI", string.Empty);

        // Passed as a static method, so the callback holds no reference to this panel.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", OnNotificationOpened);

        if (onNotification != null)
            onNotification();

        BillingManager.Instance.ResetCallback();
        DataManager.Reset();

        Debug.Log("DK: FN START");
        Debug.Log("DK: " + IsLogout);
    }

    /// <summary>
    /// An opened push keeps its data for GamePanel, which grants it on onNotification.
    /// </summary>
    private static void OnNotificationOpened(Dictionary<string, object> data)
    {
        AppData.notification = data;
        if (onNotification != null)
            onNotification();
    }

    private void Update()
    {
        // Cycles through four texts, one per second. At Time.time 5.7 the value is 5, and 5 % 4 is
        // 1, giving "Loading.". Time.time is never negative, so the four cases cover every value.
        int time = (int)Time.time;
        switch (time % 4)
        {
            case 0:
                txtLoading.text = "Loading";
                break;
            case 1:
                txtLoading.text = "Loading.";
                break;
            case 2:
                txtLoading.text = "Loading..";
                break;
            case 3:
                txtLoading.text = "Loading...";
                break;
        }
    }

    private void CheckVersion()
    {
        Debug.Log("DK: FN CheckVersion");
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            UserController.Version(delegate (BaseProtocol response)
            {
                // Any version string other than "3" stops here with an update popup; only a match
                // continues to Init.
                if (response.Version != "3")
                {
                    MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_new_version"), delegate
                    {
                        Application.OpenURL("https://www.taptap.com/app/64285");
                    });
                }
                else
                {
                    Init();
                }
            });
        }
        else
        {
            // When offline, the popup's callback runs CheckVersion again, so the check repeats
            // until the network is reachable.
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), delegate
            {
                CheckVersion();
            });
        }
    }

    private void Init()
    {
        Debug.Log("DK: FN Init");
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            OnFBInit();
        }
        else
        {
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), delegate
            {
                Init();
            });
        }

        Debug.Log("DK: FN Init");
    }


    /// <summary>
    /// Resumes the stored sign-in. A guest logs in directly. Google, whether current or last, logs
    /// in at once if already connected, or through OnGoogleConnectionResult otherwise. Any other
    /// type falls to the guest branch of OnBtnClicked.
    /// </summary>
    private void OnFBInit()
    {
        Debug.Log("DK: FN OnFBInit LT: " + UserData.Current.LoginType + " / " + IsLogout);
        // Type values match the switch in Login.
        if (UserData.Current.LoginType == UserData.LOGIN_GUEST)
        {
            loginType = UserData.LOGIN_GUEST;
            UserData.Image = null;
            Login();
        }
        else if (UserData.Current.LoginType == UserData.LOGIN_GOOGLE || UserData.LastLogin == UserData.LOGIN_GOOGLE)
        {
            if (SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected)
            {
                UserData.Current.GoogleID = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId;
                UserData.Current.Name = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.name;
                loginType = UserData.LOGIN_GOOGLE;
                Login();
            }
            else
            {
                // The handler removes itself when it fires, so each Connect pairs with one
                // subscription.
                GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
                SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
            }
        }
        else
        {
            IsLogout = true;
            if (IsLogout)
                buttons.SetActive(true);
            else
                GPGSConnect();
            OnBtnClicked(2);
        }

        // Reset after every branch, including the Google path, which has only started connecting
        // by this point.
        IsLogout = false;
    }

    private void GPGSConnect()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
            SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
        }
        else
        {
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), delegate
            {
                GPGSConnect();
                Debug.Log("DK: FN message_network_unreachable");
            });
        }
    }

    /// <summary>
    /// Sends the sign-in request and, on response, fills UserData.Current and starts the scene
    /// load; loginType must be set before the call.
    /// </summary>
    private void Login()
    {
        Debug.Log("DK: FN Login");
        // Hides the choice buttons for the request; OnGoogleConnectionResult shows them again if
        // Google connection fails.
        buttons.SetActive(false);
        UserData.Current.LoginType = loginType;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            UserController.Login(new pBase(), delegate (BaseProtocol response)
            {
                pBase res = response as pBase;
                UserData.Current.SetData(res.User);
                // Applied again after SetData so that the type chosen on this screen is the one
                // kept.
                UserData.Current.LoginType = loginType;
                switch (loginType)
                {
                    case UserData.LOGIN_GUEST:
                        break;

                    case UserData.LOGIN_FACEBOOK:
                        // Each provider branch clears the other provider's ID and sets the picture
                        // URL from its own account.
                        UserData.Current.GoogleID = string.Empty;
                        UserData.Current.PictureURL = string.Format("http://graph.facebook.com/{0}/picture?type=square", UserData.Current.FacebookID);
                        break;

                    case UserData.LOGIN_GOOGLE:
                        UserData.Current.FacebookID = string.Empty;
                        UserData.Current.PictureURL = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.iconImageUrl;
                        break;
                }

                IgaworksManager.FirstTimeExperience("Login", string.Empty);
                IgaworksManager.Retention("Login", string.Empty);

                // Several successful logins can reach this point; the isLoading guard in
                // AnimLoading lets only the first one load the scene.
                StartCoroutine(AnimLoading());
            });
        }
        else
        {
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), delegate
            {
                Login();
            });
        }
    }

    /// <summary>
    /// Button handler where 0 is Google, 1 is Facebook and 2 is guest; any other value only clears
    /// the IDs.
    /// </summary>
    public void OnBtnClicked(int index)
    {
        // Both provider IDs are cleared first so that only the chosen branch's ID remains.
        UserData.Current.FacebookID = string.Empty;
        UserData.Current.GoogleID = string.Empty;

        switch (index)
        {
            case 0: // Google
                UserData.Current.ID = string.Empty;

                if (SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected)
                {
                    UserData.Current.GoogleID = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId;
                    UserData.Current.Name = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.name;
                    loginType = UserData.LOGIN_GOOGLE;
                    Login();
                }
                else
                {
                    GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
                    SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
                }
                break;

            case 1: // Facebook
                break;

            case 2:     // Guest
                // The guest name is the country code followed by the unique code, the same value
                // Awake sends as the payment user name.
                UserData.Current.Name = UserDataManager.GetCountryCode() + UserDataManager.GetUniqueCode();
                loginType = UserData.LOGIN_GUEST;
                UserData.Image = null;
                Login();
                break;
        }
    }

    private void OnGoogleConnectionResult(GooglePlayConnectionResult result)
    {
        Debug.Log("DK: FN OnGoogleConnectionResult");
        // Unsubscribing first means each later Connect needs a fresh subscription, so this handler
        // runs once per attempt.
        GooglePlayConnection.ActionConnectionResultReceived -= OnGoogleConnectionResult;

        if (result.IsSuccess)
        {
            UserData.Current.GoogleID = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId;
            UserData.Current.Name = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.name;
            UserData.Image = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.image;
            // Login waits for the small photo; Image holds the player image until then and the
            // loaded texture afterwards.
            SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.SmallPhotoLoaded += (Texture2D obj) =>
            {
                UserData.Image = obj;
                loginType = UserData.LOGIN_GOOGLE;
                Login();
            };
        }
        else
        {
            // On failure the user picks a sign-in method by hand.
            buttons.SetActive(true);
        }
    }

    private void GetFacebookInfo()
    {
    }

    IEnumerator AnimLoading()
    {
        Debug.Log("DK: FN AnimLoading");
        if (isLoading)
            yield break;

        isLoading = true;
        AsyncOperation loading = SceneManager.LoadSceneAsync("Main");
        // LoadSceneAsync progress holds at 0.9 while the scene is being activated, so the loop
        // ends there and the bar is then set to full.
        while (loading.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
            barLoading.value = loading.progress;
        }

        barLoading.value = 1;
    }
}
