/*
 * Confirms that the player wants to leave the app. Showing it refreshes the score while in the
 * lobby and preloads the quit interstitial ad. Confirming stops the HTTP response dispatcher and
 * then quits through Quit, which ends the analytics session and calls Application.Quit at the end
 * of the frame. Update also calls Quit once exit is set, no quit interstitial is open and DELAY
 * seconds have passed since exitTime.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class ExitPopup : BasePopup<ExitPopup>
{
    const float DELAY = 2f;

    bool exit = false;
    float exitTime = 0;

    public override void Show()
    {
        base.Show();

        if (SceneManager.GetActiveScene().buildIndex == (int)Scene.Lobby)
        {
            UserController.UpdateScore(new pBase(), null);
        }

        if(!SSingleton<AdMob>.Instance.InterstitialIsLoaded(AdMob.QUIT))
            SSingleton<AdMob>.Instance.LoadInterstitial(AdMob.QUIT);
    }

    protected override void Update()
    {
        base.Update();

        if (exit && !SSingleton<AdMob>.Instance.InterstitialIsOpened(AdMob.QUIT) && Time.time >= exitTime + DELAY)
        {
            Quit();
        }
    }

    void Quit()
    {
        IgaworksManager.EndSession();
        StartCoroutine(WaitQuit());
    }

    IEnumerator WaitQuit()
    {
        // Defers the quit until the current frame has finished rendering.
        yield return new WaitForEndOfFrame();
        Application.Quit();
    }

    protected override void Close()
    {
        base.Close();

        exit = false;
    }
    public override void OnBtnOK()
    {
        // Ignores repeated OK presses while an exit is pending.
        if (exit)
            return;

        exitTime = Time.time;
        exit = true;

        HTTP.ResponseCallbackDispatcher.Singleton.gameObject.SetActive(false);
        HTTP.ResponseCallbackDispatcher.Singleton.enabled = false;
        exit = false;

        Quit();
    }
}
