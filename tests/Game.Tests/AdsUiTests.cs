// Tests of the ad plug-ins' uses and the UI components.
using System.Linq;
using AssemblyCSharpMVpass;
using Belbevio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsUiTests : GameTest
{
    public AdsUiTests(Game game) : base(game) { }

    /// <summary>
    /// Covers the native banner, MV reward and interstitial ads, the OneWay ad and Xsolla package
    /// parsing, each driven through its public calls and callbacks.
    /// </summary>
    [Fact]
    public void NativeBannerMvOneWayAds_XsollaInitFailsAndParsesPackages()
    {
        var banner = GamePanel.Instance.obj_mv_banner_;
        Assert.False(banner.gameObject.activeSelf);
        banner.InitMVNativeAds();
        Assert.True(banner.gameObject.activeSelf);
        Assert.Equal("Stand-in ad", banner.title.text);
        Assert.Equal("Install", banner.InstallButtonText.text);

        var mv = MVManager.Instance;
        mv.InitMVSDK();
        Assert.True(mv.isRewardAdsReady());
        string placement = null;
        bool dismissed = false, shown = false;
        // The first lambda records the placement id that the reward callback receives. The second
        // records the dismissal. Both are checked right after the call returns.
        mv.ShowRewardAds((p, s) => placement = p, () => dismissed = true);
        Assert.Equal(MVManager.MV_UNIT_ID_REWARD, placement);
        Assert.True(dismissed);
        // Closed before its end, the video is dismissed and pays nothing.
        placement = null;
        dismissed = false;
        // Calling the bridge callbacks directly replays a show and then a dismissal with the
        // completion flag false, so the reward callback must stay silent.
        MVRewardAdsUnity.RewardWallAdShowSuccess(MVManager.MV_UNIT_ID_REWARD);
        MVRewardAdsUnity.RewardWallOnVideoAdDismissed(MVManager.MV_UNIT_ID_REWARD, false, null);
        Assert.Null(placement);
        Assert.True(dismissed);
        mv.ShowInterstitial(MVManager.MV_UNIT_ID_FULL_RESUME, () => shown = true);
        Assert.True(shown);
        string state = null;
        OneWayManager.ShowAds((p, s) => state = s);
        Assert.Equal("COMPLETED", state);

        // Parsing waits until the init has logged its failure line, so the failed init cannot run
        // while the packages are being checked.
        Until(() => game.Logged("XSolla result:FAILED").Count > 0, 600);
        var xsolla = XsollaConnector.Instance;
        // Two USD packets give a worked case. The first has id 7, amount 30, price 0.99 and
        // enabled as the string "true", and must come back as (7, 30, 0.99f, true). The second has
        // "false" and must come back disabled.
        xsolla.ParseVirtualCurrency("{\"default_currency\":\"USD\",\"packets\":{\"USD\":[" +
            "{\"id\":7,\"sku\":\"" + ShopPopup.ITEMS[0] + "\",\"amount\":30,\"price\":0.99,\"enabled\":\"true\"}," +
            "{\"id\":8,\"sku\":\"" + ShopPopup.ITEMS[1] + "\",\"amount\":55,\"price\":1.99,\"enabled\":\"false\"}]}}");
        Assert.Equal("USD", xsolla.default_currency_);
        Assert.Equal(2, xsolla.vc_packages_.Count);
        var pack = xsolla.vc_packages_[ShopPopup.ITEMS[0]];
        Assert.Equal((7, 30, 0.99f, true), (pack.id_, pack.amount_, pack.price_, pack.enabled_));
        Assert.False(xsolla.vc_packages_[ShopPopup.ITEMS[1]].enabled_);
    }

    [Fact]
    public void UiComponents()
    {
        // Tweens: the mission dot grows once; the league hand's colour goes there and back.
        var dot = GamePanel.Instance.imgMisstionNoti;
        dot.SetActive(true);
        dot.GetComponent<UITweenScale>().Restart();
        Run(0.5f);
        Assert.InRange(dot.transform.localScale.x, 1.05f, 1.15f);
        Run(0.6f);
        Assert.Equal(1.2f, dot.transform.localScale.x, 3);
        var hand = GamePanel.Instance.imgHand[GamePanel.HAND_LEAGUE];
        var color = hand.GetComponent<UITweenColor>();
        color.endColor = Color.clear;
        hand.SetActive(true);
        color.Restart();
        Run(0.9f);
        // The alpha is sampled at 0.9 s and again at 1.4 s. The first sample must be near clear
        // (0.05 to 0.2) and the second back up (0.3 to 0.5), which proves the colour returns.
        float alpha = hand.GetComponent<Image>().color.a;
        Run(0.5f);
        Assert.InRange(alpha, 0.05f, 0.2f);
        Assert.InRange(hand.GetComponent<Image>().color.a, 0.3f, 0.5f);
        hand.SetActive(false);

        // Sprite animation: one frame each tenth of a second, looping (sampled between two clock ticks,
        // which may hide the coins).
        BuildingPanel.Instance.Show();
        long second = TimeManager.CurrentTime;
        // Sampling starts just after a clock tick, so the 0.6 s of samples below comes before the
        // next tick rather than across it.
        Until(() => TimeManager.CurrentTime != second);
        BuildingPanel.Instance.particleCollect.SetActive(true);
        var coins = BuildingPanel.Instance.particleCollect.GetComponentsInChildren<UISpriteAnimation>()[0];
        coins.Play();
        var frames = Enumerable.Range(0, 30).Select(i => { Run(0.02f); return coins.GetComponent<Image>().sprite; }).ToList();
        // Runs of equal samples are collapsed and the first five are kept. At 0.02 s a step, each
        // 0.1 s frame fills about five samples, and a fifth run showing frame 0 proves the
        // animation wraps after index 3.
        frames = frames.Where((f, i) => i == 0 || f != frames[i - 1]).Take(5).ToList();
        Assert.Equal(new[] { 0, 1, 2, 3, 0 }.Select(i => coins.sprites[i]), frames);
        BuildingPanel.Instance.Hide();

        // Tutorial hand: bobs along its own up axis around where it is set.
        var tutorial = TutorialPopup.Instance;
        tutorial.gameObject.SetActive(true);
        tutorial.hand.Set(new Vector2(100, 0), new Vector3(0, 0, 90));
        var seen = Enumerable.Range(0, 80).Select(i => { Run(0.02f); return ((RectTransform)tutorial.hand.transform).anchoredPosition; }).ToList();
        tutorial.gameObject.SetActive(false);
        // A z rotation of 90 degrees turns the hand's up axis onto x. So y stays 0, and x swings
        // about 10 either side of 100, between roughly 90 and 110.
        Assert.All(seen, p => Assert.Equal(0f, p.y, 3));
        Assert.InRange(seen.Min(p => p.x), 89.9f, 91f);
        Assert.InRange(seen.Max(p => p.x), 109f, 110.1f);

        // FPS at the loop's 50 frames a second, green.
        var fps = Find<HUDFPS>().GetComponent<Text>();
        Assert.Equal("50.00", fps.text);
        Assert.Equal(Color.green, fps.color);

        // Camera ratio: a 16:9 screen gives size 5.
        Camera.main.orthographicSize = 1;
        var ratio = new GameObject("Ratio");
        ratio.AddComponent<CameraRatio>();
        Run(0.02f);
        Assert.Equal(5f, Camera.main.orthographicSize, 3);
        Object.Destroy(ratio);

        // Background: a different one each change, the last one back on restore.
        var background = BackgroundManager.Instance.GetComponent<SpriteRenderer>();
        var before = background.sprite;
        BackgroundManager.Instance.Change();
        Assert.NotSame(before, background.sprite);
        Assert.Contains(background.sprite, BackgroundManager.Instance.backgrounds);
        BackgroundManager.Instance.Restore();
        Assert.Same(before, background.sprite);

        // Sorter: the particle renderers take its layer and order when it wakes.
        var vfx = new GameObject("Vfx");
        // The object stays inactive until the renderer and the sorter are both added, so the
        // renderer exists when activation wakes the sorter.
        vfx.SetActive(false);
        vfx.AddComponent<ParticleSystem>();
        var renderer = vfx.AddComponent<Renderer>();
        var sorter = vfx.AddComponent<VFXSorter>();
        sorter.sortingLayer = "FX";
        sorter.sortingOrder = 7;
        vfx.SetActive(true);
        Assert.Equal(("FX", 7), (renderer.sortingLayerName, renderer.sortingOrder));
        Object.Destroy(vfx);

        // Localized text, the NGUI debug log and sounds.
        OptionPopup.Instance.Show();
        Run(0.02f);
        Assert.Equal(Text("share"), OptionPopup.Instance.GetComponentsInChildren<LocalizedText>(true).Single().GetComponent<Text>().text);
        NGUIDebug.Log("debug line");
        Assert.Contains(Engine.Objects(), g => g.name == "_NGUI Debug");
        Run(0.02f);
        Assert.Contains("debug line", Engine.GuiLabels);
        // Logged counts only lines written after this mark. The "{0:00}" format turns 3 into "03".
        int mark = game.Mark;
        SoundManager.Instance.Play("voice_dice_{0:00}", 3, 4);
        Assert.Single(game.Logged("Sound: voice_dice_03", mark));
    }
}
