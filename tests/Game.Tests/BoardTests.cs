// Tests of the board: dice, recharge, league, ad bonus, ticket, pushes and fame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests here drive the one shared game in sequence, so most of them put back what they changed,
/// for example Rolls to RollsMax or Score to 1000, before the next test starts.
/// </summary>
public class BoardTests : GameTest
{
    public BoardTests(Game game) : base(game) { }

    static int Face()
    {
        // The face the camera ray meets: the one nearest the camera.
        var die = UIDice.Instance.tmDice;
        // Each child of the die is named by its number, and the one with the lowest z is taken;
        // int.Parse throws if that child's name is not a number.
        return int.Parse(Enumerable.Range(0, die.childCount).Select(die.GetChild).OrderBy(t => t.position.z).First().name);
    }

    [Fact]
    public void PressReleaseMovesByFace_AutoRoll_NoRollsOpensShop()
    {
        User.Rolls = 10;
        int from = Player.Instance.Position;
        // Pressing spends the roll at once, before release, so the count drops from 10 to 9 here.
        UIDice.Instance.OnBtnRollPress();
        Assert.Equal(9, User.Rolls);
        // Holding for 0.2 s lets the power bar fill, so the next assert can see it move off zero.
        Run(0.2f);
        Assert.NotEqual(0f, UIDice.Instance.barPower.value);
        UIDice.Instance.OnBtnRollRelease();
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        Until(() => UIDice.Instance.State == UIDice.eDiceState.Idle);
        // Moves wrap around the board, so with ROOMS at 24, starting on 22 and throwing 5 ends on
        // 3.
        Assert.Equal((from + Face()) % GamePanel.ROOMS, Player.Instance.Position);
        // Waits out any room action the move set off, so auto roll starts from an idle die.
        game.ToBoard();

        // Auto roll spends a roll and throws; with none left it turns itself off and opens the shop.
        int rolls = User.Rolls;
        // Setting isOn fires the toggle's listener at once, so the throw and the spent roll show
        // on the very next lines.
        GamePanel.Instance.btnAuto.isOn = true;
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        Assert.Equal(rolls - 1, User.Rolls);
        game.ToBoard();
        User.Rolls = 0;
        // Only the title is fixed here; the toast's message after the bar is left unchecked.
        string toast = Toast(() => UIDice.Instance.OnBtnRollPress());
        Assert.StartsWith(Text("not_enough_rolls") + "|", toast);
        Assert.True(ShopPopup.Instance.Visible);
        // The first shop item being the 10-roll pack shows the shop opened on the rolls tab.
        Assert.Equal(Text("shop_item_rolls_desc", 10), ShopPopup.Instance.tmItems.GetComponentsInChildren<UIShopItem>()[0].txtDesc.text);
        ShopPopup.Instance.OnBtnCancel();
        GamePanel.Instance.btnAuto.isOn = true;
        GamePanel.Instance.AutoRoll();
        Assert.False(GamePanel.Instance.btnAuto.isOn);
        Assert.True(ShopPopup.Instance.Visible);
        User.Rolls = User.RollsMax;
    }

    [Fact]
    public void RollsRecharge_ChargeLabel_LocalPush_PushToggle()
    {
        var pushes = AndroidNotificationManager.Instance;
        User.Rolls = User.RollsMax - 10;
        // The reminder is set for the time a full refill takes at 5 rolls an interval: 10 missing
        // give 2 intervals.
        Assert.Equal(2 * User.RollsInterval, pushes.Scheduled.Single().Seconds);
        Assert.Equal(Text("local_push_rolls_desc"), pushes.Scheduled[0].Message);
        // Backdating by one interval and 5 s makes one charge due at the next tick; with the 1.1 s
        // run, about an hour less 6 s stays on the countdown.
        User.RollsTime = TimeManager.CurrentTime - User.RollsInterval - 5;
        Run(1.1f);
        Assert.Equal(User.RollsMax - 5, User.Rolls);
        Assert.Equal($"{User.RollsMax - 5}/{User.RollsMax}", GamePanel.Instance.txtRolls.text);
        Assert.Matches(@"^\+5 in 59:5\d$", GamePanel.Instance.txtRollChargeTime.text);
        // The charge that came from the timer leaves no reminder scheduled here.
        Assert.Empty(pushes.Scheduled);

        // The push toggle (on means off) cancels the reminders and schedules none until turned back.
        OptionPopup.Instance.Show();
        OptionPopup.Instance.btnToggles[2].isOn = true;
        Assert.False(User.PushMessage);
        User.Rolls = 20;
        Assert.Empty(pushes.Scheduled);
        OptionPopup.Instance.btnToggles[2].isOn = false;
        Assert.True(User.PushMessage);
        // Turning pushes back on schedules at once for the current shortfall of rolls.
        Assert.Equal(6 * User.RollsInterval, pushes.Scheduled.Single().Seconds);
        User.Rolls = User.RollsMax;
    }

    [Fact]
    public void LeagueChoice_LimitMessage()
    {
        var panel = GamePanel.Instance;
        // One below the league-2 threshold: the hint hand shows and the choice is refused with an
        // untitled toast.
        panel.Score = GamePanel.LEAGUE_LIMIT[2] - 1;
        Assert.True(panel.imgHand[GamePanel.HAND_LEAGUE].activeSelf);
        // The list is opened so the test can see a successful choice close it.
        panel.listLeague.SetActive(true);
        Assert.Equal("|" + Text("message_league_limit"), Toast(() => panel.OnBtnLeague(2)));
        Assert.Equal(0, User.League);

        panel.Score = GamePanel.LEAGUE_LIMIT[2];
        panel.OnBtnLeague(2);
        Assert.Equal(2, User.League);
        Assert.Equal(Text("league_02"), panel.txtLeague.text);
        Assert.False(panel.listLeague.activeSelf);
        // The second lets the board redraw for the new league, where the type-13 room pays
        // $30,000.
        Run(1);
        var rent = panel.tmRooms.GetComponentsInChildren<UIRoom>().First(r => r.Type == 13);
        Assert.Equal("+$30,000", rent.txtValue.text);

        // League 0 needs no score, so going back works even from zero.
        panel.Score = 0;
        panel.OnBtnLeague(0);
        Assert.Equal(Text("league_00"), panel.txtLeague.text);
        panel.Score = 1000;
    }

    [Fact]
    public void AdBonusButton_AdPopupRewards()
    {
        var panel = GamePanel.Instance;
        User.Rolls = 5;
        panel.Score = 500;
        // With rolls left and money, the button shows its money sprite and pays $1,000, then
        // hides.
        Until(() => panel.btnAdBonus.gameObject.activeSelf && panel.btnAdBonus.image.sprite == panel.texAdBonus[1], 3);
        Assert.Equal("|+$1,000", Toast(() => panel.OnBtnAdBonus()));
        Assert.False(panel.btnAdBonus.gameObject.activeSelf);

        // Out of rolls, the button offers rolls through the ad popup.
        User.Rolls = 0;
        // Zeroing the free-roll time, with no rolls left, lets the button come back with the roll
        // sprite.
        User.FreeRollsBonusTime = 0;
        Until(() => panel.btnAdBonus.gameObject.activeSelf && panel.btnAdBonus.image.sprite == panel.texAdBonus[0], 5);
        panel.OnBtnAdBonus();
        Assert.True(AdPopup.Instance.Visible);
        Assert.Equal(Text("popup_ad_message_roll"), AdPopup.Instance.txtDesc.text);
        AdPopup.Instance.OnBtnOK();
        // Only a range is checked, as the test does not fix the number of rolls the ad grants.
        Assert.InRange(User.Rolls, 1, 5);
        Assert.False(AdPopup.Instance.Visible);

        int rolls = User.Rolls, gem = User.Gem;
        var rewards = new Dictionary<AdPopup.eType, string>
        {
            { AdPopup.eType.Money, Text("message_money_increase", "1,000") },
            { AdPopup.eType.Rolls5, Text("get_rolls", 5) },
            { AdPopup.eType.Gem, Text("get_gems", 1) },
        };
        foreach (var reward in rewards)
        {
            AdPopup.Instance.Show(reward.Key);
            Assert.True(AdPopup.Instance.Visible);
            Assert.Equal(Text("popup_ad_reward") + "|" + reward.Value, Toast(() => AdPopup.Instance.OnBtnOK()));
            // Lets the popup finish closing before it is shown for the next reward.
            Run(0.3f);
        }
        // Of the three rewards, only Rolls5 and Gem touch these counts: +5 and +1.
        Assert.Equal(rolls + 5, User.Rolls);
        Assert.Equal(gem + 1, User.Gem);
        panel.Score = 1000;
    }

    [Fact]
    public void TicketUnpaidGrantsNothing_PaidGivesDailyGems()
    {
        var panel = GamePanel.Instance;
        // With both fields cleared there is no ticket, and Check30Days redraws the label as EVENT.
        User.BoughtTicket30Days = User.BoughtTicket30DaysExpire = 0;
        panel.Check30Days();
        int gem = User.Gem;
        panel.OnBtnEvent();
        Run(0.2f);
        Assert.Equal(0, User.BoughtTicket30Days);
        Assert.Equal(gem, User.Gem);
        Assert.Equal("EVENT", panel.txt30Days.text);
        Assert.False(BillingManager.Instance.Purchasing);

        // AnswerPaid makes the store answer paid; ToBoard sets it back to false.
        AndroidInAppPurchaseManager.AnswerPaid = true;
        // The click goes through the button's own listener, and the run inside the action lets the
        // purchase finish before the toast is read.
        string toast = Toast(() => { panel.btn30Days.onClick.Invoke(); Run(0.2f); });
        int today = TimeManager.GetDate(TimeManager.CurrentTime, true);
        Assert.Equal(today, User.BoughtTicket30Days);
        Assert.Equal(TimeManager.AddDate(TimeManager.CurrentTime, true, 30), User.BoughtTicket30DaysExpire);
        Assert.Equal(gem + 3, User.Gem);
        Assert.Equal(Text("message_30days_title") + "|" + Text("get_gems", 3), toast);
        // On the purchase day, with expiry 30 days ahead, the label reads D -29, and the button
        // stays off while the ticket runs.
        Assert.Equal("D -29", panel.txt30Days.text);
        Assert.False(panel.btn30Days.interactable);
    }

    [Fact]
    public void PushDataGrantsGemsAndRolls()
    {
        int gem = User.Gem, rolls = User.Rolls;
        // The gem count comes as text and the roll count as a number, and both are read.
        OneSignal.Deliver(new Dictionary<string, object> { { "gem", "4" }, { "roll", 6 } });
        Assert.True(MessagePopup.Instance.Visible);
        Assert.Equal(Text("get_rolls_gems", 6, 4), MessagePopup.Instance.txtMessage.text);
        Assert.Equal(gem + 4, User.Gem);
        Assert.Equal(rolls + 6, User.Rolls);
        // The stored notification is cleared once handled.
        Assert.Null(AppData.notification);
        MessagePopup.Instance.OnBtnOK();
        Run(0.3f);

        // A field that is not a number grants nothing.
        OneSignal.Deliver(new Dictionary<string, object> { { "gem", "many" } });
        Assert.False(MessagePopup.Instance.Visible);
        Assert.Equal(gem + 4, User.Gem);
    }

    [Fact]
    public void FameAtMoneyCeiling()
    {
        int fame = User.Fame;
        // A score far past the money ceiling trades the money for one fame: money goes to 0 and
        // the fame popup opens.
        GamePanel.Instance.Score = 1e300;
        Assert.Equal(fame + 1, User.Fame);
        Assert.Equal(0, User.Money);
        Assert.True(FamePopup.Instance.Visible);
        GamePanel.Instance.Score = 1000;
    }
}
