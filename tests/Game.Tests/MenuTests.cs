// Tests of the menus: shop, missions, ranking, profile, options, coupon, exit and chat.
using System.IO;
using System.Linq;
using SoldeFen;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    public MenuTests(Game game) : base(game) { }

    [Fact]
    public void ShopTabs_BuyWithGems_GemForAdCooldown_GemPackBilling()
    {
        var shop = ShopPopup.Instance;
        // Inactive items are included, so the array keeps the same slots while tabs refill them;
        // items[1] and items[5] are read on the gems tab.
        var items = shop.tmItems.GetComponentsInChildren<UIShopItem>(true);
        shop.Show(ShopData.eType.Rolls);
        Assert.Equal(Text("shop_item_rolls_desc", 10), items[0].txtDesc.text);
        Assert.Equal("3", items[0].txtPrice.text);
        shop.OnBtnTab((int)ShopData.eType.Gems);
        // The three numbers are total, base and bonus: 55 is 50 plus 5, and 1499 is 1000 plus 499.
        Assert.Equal(Text("shop_item_gems_bonus", 55, 50, 5), items[1].txtDesc.text);
        Assert.Equal(Text("shop_item_gems_bonus", 1499, 1000, 499), items[5].txtDesc.text);

        shop.OnBtnTab((int)ShopData.eType.Rolls);
        User.Gem = 20;
        int rolls = User.Rolls;
        // The 10-roll pack costs 3 gems, so 20 gems become 17 and rolls go up by 10.
        Assert.Equal("|" + Text("purchase_rolls", 10), Toast(() => items[0].OnBtnBuy()));
        Assert.Equal(17, User.Gem);
        Assert.Equal(rolls + 10, User.Rolls);
        // 2 gems are below the price of 3, so the buy is refused and nothing changes.
        User.Gem = 2;
        Assert.Equal("|" + Text("not_enough_gem"), Toast(() => items[0].OnBtnBuy()));
        Assert.Equal(2, User.Gem);

        User.Gem = 20;
        double score = GamePanel.Instance.Score;
        // This money item costs 10 gems for 100,000 money: 20 gems become 10.
        Assert.Equal("|" + Text("purchase_money", 100000), Toast(() => shop.itemMoney[1].OnBtnBuy()));
        Assert.Equal(10, User.Gem);
        Assert.Equal(score + 100000, GamePanel.Instance.Score);

        // Battle rate: +5 % for its price, which then doubles.
        var rate = shop.itemMoney[3];
        float before = User.PVPRate;
        // The price is read from the label, and the gems are set to just that amount, so a buy
        // must leave exactly 0.
        int price = int.Parse(rate.txtPrice.text);
        User.Gem = price;
        rate.OnBtnBuy();
        Assert.Equal(0, User.Gem);
        Assert.Equal(before + 0.05f, User.PVPRate, 4);
        Assert.Equal((price * 2).ToString(), rate.txtPrice.text);
        // The rate is put back so later battles are not skewed.
        User.PVPRate = before;

        // One gem for an ad, then an hour's wait.
        var ad = shop.itemMoney[0];
        // Waits for the ad item to come out of any cooldown left from earlier.
        Until(() => ad.btnBuy.interactable, 3);
        Assert.Equal(Text("get_reward"), ad.txtPrice.text);
        int gem = User.Gem;
        Assert.Equal(Text("popup_ad_reward") + "|" + Text("get_gems", 1), Toast(() => ad.OnBtnBuy()));
        Assert.Equal(gem + 1, User.Gem);
        Run(1.1f);
        Assert.False(ad.btnBuy.interactable);
        // After 1.1 s, the hour's cooldown shows as 59:5x.
        Assert.Matches("^59:5[0-9]$", ad.txtPrice.text);
        // Backdating the last ad by 3601 s puts it past the hour, so the button comes back.
        User.AdBonusGemTime = TimeManager.CurrentTime - 3601;
        Until(() => ad.btnBuy.interactable, 2);

        // Gem packs go through billing.
        shop.OnBtnTab((int)ShopData.eType.Gems);
        AndroidInAppPurchaseManager.AnswerPaid = true;
        gem = User.Gem;
        // The run inside the action lets billing answer before the toast is read; this pack gives
        // 55 gems.
        Assert.Equal("|" + Text("purchase_gems", 55), Toast(() => { items[1].OnBtnBuy(); Run(0.2f); }));
        Assert.Equal(gem + 55, User.Gem);
    }

    [Fact]
    public void MissionList_ProgressClaim_ActionMissions_DailyTime_Dot()
    {
        var popup = MissionPopup.Instance;
        User.Mission[11] = User.MissionComplete[10] = 0;
        popup.Show();
        var rows = popup.scroller.GetComponentsInChildren<UIMissionItem>();
        Assert.Equal(12, rows.Length);
        // Claims each row until it has nothing left, since one row may hold several reached goals;
        // after that the dot must be off.
        for (int i = 0; i < rows.Length; i++)
            while (popup.Check(i))
                rows[i].OnBtnClicked();
        Assert.False(GamePanel.Instance.imgMisstionNoti.activeSelf);

        // Rent landed on to the next goal: the row shows it, the dot comes on, the claim pays.
        var rent = rows[1];
        // Row 1's progress is counted in Mission[0]; setting it one short means landing on a
        // type-11 room reaches the goal.
        int goal = DataManager.Mission.GetData(1).goals[User.MissionComplete[1]];
        User.Mission[0] = goal - 1;
        MoveTo(11);
        Assert.Equal($"{goal}/{goal}", rent.txtDesc.text);
        Assert.True(rent.btnReward.interactable);
        Assert.True(GamePanel.Instance.imgMisstionNoti.activeSelf);
        // The reward comes from the same completion step as the goal, and it is paid in rolls.
        int rolls = User.Rolls, reward = DataManager.Mission.GetData(1).rewards[User.MissionComplete[1]];
        Assert.Equal(Text("message_mission_complete") + "|" + Text("get_rolls", reward), Toast(() => rent.OnBtnClicked()));
        Assert.Equal(rolls + reward, User.Rolls);
        Assert.False(GamePanel.Instance.imgMisstionNoti.activeSelf);

        // Action missions act first (a promotion page), then pay.
        var explore = rows[10];
        Assert.Equal(Text("go"), explore.txtReward.text);
        // The mark limits the log search to lines written after the click.
        int mark = game.Mark;
        explore.OnBtnClicked();
        Assert.NotEmpty(game.Logged("Application.OpenURL: http://promo.example/game", mark));
        // After its action the row shows its reward, 3, instead of the go label.
        Assert.Equal("3", explore.txtReward.text);
        Assert.Equal(Text("login"), rows[11].txtReward.text);

        // Daily play, claimed the day before: a new date starts from zero; five minutes reach the goal.
        User.MissionComplete[0] = 1;
        popup.CheckAchievements();
        // An older date makes the next tick start the daily count over, so one tick gives 1 or 2
        // seconds.
        User.MissionDaily5MinDate = 20000101;
        Run(1.1f);
        Assert.InRange(User.MissionDaily5Min, 1, 2);
        // The short wait allows one redraw of the row's label for the new count.
        Until(() => rows[0].txtDesc.text == $"{User.MissionDaily5Min}/300 {Text("second")}", 0.1f);
        // 299 plus one tick reaches the 300-second goal, so the row can be claimed and the dot
        // comes on.
        User.MissionDaily5Min = 299;
        Run(1.1f);
        Assert.True(popup.Check(0));
        Assert.True(GamePanel.Instance.imgMisstionNoti.activeSelf);
        Assert.True(rows[0].btnReward.interactable && rows[0].btnReward.gameObject.activeSelf);
    }

    [Fact]
    public void RankingTabsFromServer()
    {
        // The panel is looked up and switched on first; its Instance is read after activation.
        var go = Find<RankingPanel>().gameObject;
        go.SetActive(true);
        var panel = RankingPanel.Instance;
        // Opened, it shows the ranking the login brought.
        Until(() => UserController.Ranking.Count > 0 && panel.scroller.GetComponentsInChildren<UIRankingItem>().Length == UserController.Ranking.Count);
        User.PVPWin = 3;
        foreach (int tab in new[] { 0, 1, 2 })
        {
            panel.OnBtnTab(tab);
            UIRankingItem mine = null;
            // Each tab may reload its list, so the test waits until the player's own row appears
            // by name.
            Until(() => (mine = panel.scroller.GetComponentsInChildren<UIRankingItem>().FirstOrDefault(r => r.txtName.text == User.Name)) != null);
            // Only tab 0 shows the description; there the money column holds the wins, and tab 2's
            // rank is offset by StartRanking.
            Assert.Equal(tab == 0, panel.txtDesc.gameObject.activeSelf);
            if (tab == 0)
                Assert.Equal("3", mine.txtMoney.text);
            else if (tab == 1)
                Assert.Equal((UserController.UserIndex + 1).ToString(), mine.txtRanking.text);
            else
                Assert.Equal((UserController.StartRanking + UserController.UserIndex + 1).ToString(), mine.txtRanking.text);
        }
        go.SetActive(false);
    }

    [Fact]
    public void Profile_ShareRecordScreenshot_ShareGame()
    {
        User.PVPWin = 3;
        User.PVPTotal = 4;
        var profile = ProfilePopup.Instance;
        profile.Show();
        Assert.Equal(User.Name, profile.txtName.text);
        // 3 wins in 4 battles give 75.00 %.
        Assert.Equal("75.00 %", profile.txtPVP.text);
        Assert.Equal(Utils.ToMetricPrefixString(User.Money), profile.txtMoney.text);
        Assert.Equal(User.BuildingCount.ToString(), profile.txtBuilding.text);

        // Old screenshots are deleted so the one new file can be told apart.
        foreach (string old in Directory.GetFiles(Engine.DataPath, "*.png"))
            File.Delete(old);
        profile.OnBtnShare();
        Assert.True(SharePopup.Instance.Visible);
        Until(() => Directory.GetFiles(Engine.DataPath, "*.png").Length == 1);
        string shot = Directory.GetFiles(Engine.DataPath, "*.png")[0];
        int mark = game.Mark, record = User.ShareRecord;
        SharePopup.Instance.OnBtnOK();
        // Exactly one share line must carry the screenshot's path, and the record-share count goes
        // up by one.
        Assert.Single(game.Logged("Share (stand-in): ", mark), l => l.Contains(shot));
        Assert.Equal(record + 1, User.ShareRecord);

        int share = User.Share;
        mark = game.Mark;
        // Sharing the game from the options logs its own single share and counts in Share, not
        // ShareRecord.
        OptionPopup.Instance.OnBtnShare();
        Assert.Single(game.Logged("Share (stand-in): ", mark));
        Assert.Equal(share + 1, User.Share);
    }

    [Fact]
    public void Options_MusicSound_ReviewCommunityBoards_Coupon()
    {
        var options = OptionPopup.Instance;
        options.Show();
        // In the option toggles, on means off: toggle 0 stops the music and toggle 1 silences
        // sounds.
        options.btnToggles[0].isOn = true;
        Assert.False(User.Music);
        Assert.False(GamePanel.Instance.bgm.isPlaying);
        options.btnToggles[0].isOn = false;
        Assert.True(GamePanel.Instance.bgm.isPlaying);
        options.btnToggles[1].isOn = true;
        int mark = game.Mark;
        SoundManager.Instance.Play("button");
        Assert.Empty(game.Logged("Sound: button", mark));
        options.btnToggles[1].isOn = false;
        SoundManager.Instance.Play("button");
        // The mark was taken before both plays, so a single line proves the muted play logged
        // nothing.
        Assert.Single(game.Logged("Sound: button", mark));

        int review = User.Review;
        options.OnBtnReview();
        options.OnBtnCommunity();
        options.OnBtnLeaderboard();
        options.OnBtnAchievement();
        // Only the review counts; the four actions must each log exactly one line since the mark.
        Assert.Equal(review + 1, User.Review);
        foreach (string line in new[] { "OpenURL: https://www.taptap.com/app/", "OpenURL: http://community.example/board", "leaderboards shown", "achievements shown" })
            Assert.Single(game.Logged(line, mark));
        options.OnBtnCoupon();
        Assert.True(CouponPopup.Instance.Visible);
    }

    [Fact]
    public void CouponServerCheckRewardsOnce()
    {
        var coupon = CouponPopup.Instance;
        coupon.Show();
        int gem = User.Gem;
        coupon.txtCoupon.text = "gems2024";
        // The button stays off while the server checks the code; success pays 50 gems, clears the
        // field and turns the button back on.
        coupon.OnBtnSubmit();
        Assert.False(coupon.btnSubmit.interactable);
        Until(() => MessagePopup.Instance.Visible);
        Assert.Equal(Text("get_gems", 50), MessagePopup.Instance.txtMessage.text);
        Assert.Equal(gem + 50, User.Gem);
        Assert.Equal("", coupon.txtCoupon.text);
        Assert.True(coupon.btnSubmit.interactable);
        MessagePopup.Instance.OnBtnOK();
        Run(0.3f);

        // The same code in capitals is refused: gems stay put and the text is kept in the field.
        coupon.txtCoupon.text = "GEMS2024";
        coupon.OnBtnSubmit();
        Until(() => MessagePopup.Instance.Visible);
        Assert.Equal(Text("message_coupon_invalid"), MessagePopup.Instance.txtMessage.text);
        Assert.Equal(gem + 50, User.Gem);
        Assert.Equal("GEMS2024", coupon.txtCoupon.text);
    }

    [Fact]
    public void ExitPopupAndBackKey()
    {
        Engine.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.True(ExitPopup.Instance.Visible);
        Engine.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.False(ExitPopup.Instance.Visible);
        // With both the shop and the league list open, each Escape closes one of them, the shop
        // first.
        ShopPopup.Instance.Show();
        GamePanel.Instance.listLeague.SetActive(true);
        Engine.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.False(ShopPopup.Instance.Visible);
        Assert.True(GamePanel.Instance.listLeague.activeSelf);
        Engine.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.False(GamePanel.Instance.listLeague.activeSelf);

        GamePanel.Instance.OnBtnPause();
        Assert.True(ExitPopup.Instance.Visible);
        int mark = game.Mark;
        // OK asks the engine to quit and logs one analytics session end.
        ExitPopup.Instance.OnBtnOK();
        Run(0.1f);
        Assert.True(Engine.QuitRequested);
        Assert.Single(game.Logged("Analytics: session end", mark));
        // The dispatcher object and its component are switched back on for the tests that follow,
        // which share this game and its requests.
        var http = HTTP.ResponseCallbackDispatcher.Singleton;
        http.gameObject.SetActive(true);
        http.enabled = true;
    }

    [Fact]
    public void ChatNicknameAndMessages()
    {
        string name = User.Name;
        var chat = ChatPanel.Instance;
        chat.Show();
        // A name of one letter after trimming is refused and the old name stays.
        chat.inputNickname.text = " A ";
        chat.inputNickname.onEndEdit.Invoke(chat.inputNickname.text);
        Assert.Equal(name, User.Name);
        // The long name is trimmed and cut to its first eight letters.
        chat.inputNickname.text = "  Alexander the Great ";
        chat.inputNickname.onEndEdit.Invoke(chat.inputNickname.text);
        Assert.Equal("Alexande", User.Name);
        // A blank message sends nothing; the real one empties the input and ends the chat with the
        // coloured name.
        chat.inputMessage.text = "   ";
        chat.inputMessage.onEndEdit.Invoke(chat.inputMessage.text);
        chat.inputMessage.text = " hello ";
        chat.inputMessage.onEndEdit.Invoke(chat.inputMessage.text);
        Assert.Equal("", chat.inputMessage.text);
        Assert.EndsWith("<color=#66ffff>Alexande: </color> hello\n", chat.txtChat.text);
        // The name is put back for later tests.
        User.Name = name;
    }
}
