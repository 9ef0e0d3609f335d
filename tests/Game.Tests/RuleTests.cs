// Tests of the rules, branches and error paths the game rests on.
using System.Linq;
using SoldeFen;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    public RuleTests(Game game) : base(game) { }

    [Fact]
    public void TileEffects_EveryTileOnALap_StartTileReshuffles()
    {
        var panel = GamePanel.Instance;
        var rooms = panel.tmRooms.GetComponentsInChildren<UIRoom>();
        // The player is first brought to the start tile (type 1, which the case 0 check expects at
        // rooms[0]), so the lap below begins from a known place.
        if (Player.Instance.Position != 0)
            MoveTo(1);
        Run(1);
        bool battled = false;
        // Indexing with i % ROOMS visits tiles 1 to ROOMS-1 and then tile 0 last. With 24 rooms, i
        // = 24 wraps to rooms[0], so the lap ends on the start tile and its reshuffle is checked
        // after every other tile.
        for (int i = 1; i <= GamePanel.ROOMS; i++)
        {
            var room = rooms[i % GamePanel.ROOMS];
            // These values are read before the move so each case can compare against them
            // afterwards. b, the current building count, picks the building whose floor count is
            // watched.
            int type = room.Type, rolls = User.Rolls, b = User.BuildingCount, floors = User.BuildingFloor[b], level = User.BuildingLevel[0];
            // Only tiles in the tens 1 and 2 advance a mission counter, at index type % 10 - 1.
            // For example, type 13 reads Mission[2]; every other tile uses 0.
            int counter = type / 10 == 1 || type / 10 == 2 ? User.Mission[type % 10 - 1] : 0;
            // The layout is copied so the start-tile case can prove the board order changed.
            var layout = rooms.Select(r => r.Type).ToList();
            // A second battle tile (51) gets a score of 0 to force the not-enough-money path.
            // Building tiles get 1e9 so construction is always affordable. All other tiles start
            // from 100000 so the money changes are exact.
            panel.Score = type == 51 && battled ? 0 : type / 10 == 6 ? 1e9 : 100000;
            // Toast text is compared as the localized title, a "|" separator, then the message.
            string title = Text($"message_room_{type:00}") + "|";
            string toast = Toast(() => MoveTo(type));
            // The tens digit selects the tile family, and the units digit selects the variant or
            // mission slot.
            switch (type / 10)
            {
                case 1:
                    Assert.Equal(title + Text("message_money_increase", room.Value.ToString("N0")), toast);
                    // Flat gain: with Value 5000, the score becomes 105000.
                    Assert.Equal(100000 + room.Value, panel.Score);
                    Assert.Equal(counter + 1, User.Mission[type % 10 - 1]);
                    break;
                case 2:
                    Assert.Equal(title + Text("message_money_increase", Utils.ToMetricPrefixString(100000 * room.Value)), toast);
                    // Multiplier: with Value 2, the toast shows the metric form of 200000 and the
                    // score becomes 300000.
                    Assert.Equal(100000 * (1 + room.Value), panel.Score);
                    Assert.Equal(counter + 1, User.Mission[type % 10 - 1]);
                    break;
                case 3:
                    Assert.Equal(title + Text("message_money_decrease", room.Value.ToString("N0")), toast);
                    Assert.Equal(100000 - room.Value, panel.Score);
                    break;
                case 4:
                    // Only type 41 adds two rolls and shows a toast. Only 42 opens the ad popup
                    // with the five-roll offer.
                    if (type == 41)
                        Assert.Equal("|" + Text("room_roll_bonus", 2), toast);
                    Assert.Equal(type == 41 ? rolls + 2 : rolls, User.Rolls);
                    Assert.Equal(type == 42, AdPopup.Instance.Visible && AdPopup.Instance.txtDesc.text == Text("popup_ad_message_5_roll"));
                    break;
                case 5:
                    // Only the first battle tile of the lap opens the PVP panel; later ones are
                    // refused for lack of money.
                    Assert.Equal(!battled, PVPPanel.Instance.Visible);
                    if (battled)
                        Assert.Equal("|" + Text("not_enough_money"), toast);
                    battled = true;
                    break;
                case 6:
                    // The construction has to finish before the floor or level is read.
                    Until(() => !UIBuildingItem.IsConstructing);
                    Run(1);
                    // Type 61 adds a floor to building b; other building tiles raise the level of
                    // building 0.
                    if (type == 61)
                        Assert.Equal(floors + 1, User.BuildingFloor[b]);
                    else
                        Assert.Equal(level + 1, User.BuildingLevel[0]);
                    break;
                case 0:
                    Run(1);
                    // After the reshuffle, the start tile stays first while the rest of the order
                    // differs.
                    Assert.Equal(1, rooms[0].Type);
                    Assert.NotEqual(layout, rooms.Select(r => r.Type).ToList());
                    break;
            }
            // The player returns to the board before the next tile is visited.
            game.ToBoard();
        }
    }

    [Fact]
    public void Recharge_CapAtMax_FullAndExtraLabels()
    {
        var panel = GamePanel.Instance;
        int max = User.RollsMax, interval = User.RollsInterval;
        User.Rolls = max - 2;
        // RollsTime is set one full interval in the past, so a recharge is due at once. The count
        // must stop at max rather than pass it.
        User.RollsTime = TimeManager.CurrentTime - interval;
        Run(1.1f);
        Assert.Equal(max, User.Rolls);
        Assert.Equal(Text("rolls_full"), panel.txtRollChargeTime.text);
        // With four rolls above max, the counter shows max/max and the extra shows in the timer
        // label.
        User.Rolls = max + 4;
        Assert.Equal($"{max}/{max}", panel.txtRolls.text);
        Assert.Equal("+EXTRA 4", panel.txtRollChargeTime.text);
        // Rolls are put back to max for the tests that follow.
        User.Rolls = max;
    }

    [Fact]
    public void CouponLength_BlankIgnored_WrongLengthRefused_NineKeptAsTyped()
    {
        var coupon = CouponPopup.Instance;
        coupon.Show();
        // Blank input must not reach the server or raise any message.
        coupon.txtCoupon.text = "   ";
        coupon.OnBtnSubmit();
        Assert.False(MessagePopup.Instance.Visible);
        // A seven-character code is refused locally, and the submit button stays usable.
        coupon.txtCoupon.text = "ABC1234";
        coupon.OnBtnSubmit();
        Assert.True(MessagePopup.Instance.Visible);
        Assert.Equal(Text("message_coupon_invalid"), MessagePopup.Instance.txtMessage.text);
        Assert.True(coupon.btnSubmit.interactable);
        MessagePopup.Instance.OnBtnOK();
        Run(0.3f);
        int gem = User.Gem, rolls = User.Rolls;
        // A nine-character code padded with spaces is accepted, granting 10 rolls and 100 gems.
        coupon.txtCoupon.text = " welcome99 ";
        coupon.OnBtnSubmit();
        Until(() => MessagePopup.Instance.Visible);
        Assert.Equal(Text("get_rolls_gems", 10, 100), MessagePopup.Instance.txtMessage.text);
        Assert.Equal((gem + 100, rolls + 10), (User.Gem, User.Rolls));
    }

    [Fact]
    public void Building_NotEnoughMoney_MaxLevel()
    {
        var panel = BuildingPanel.Instance;
        panel.Show();
        var cell = UIBuildingItem.Last;
        int b = User.BuildingCount, floor = User.BuildingFloor[b];
        // If nothing is built yet, one floor is built first so the failed attempt has a building
        // to act on.
        if (b == 0 && floor == 0)
        {
            cell.OnBtnConstruct();
            Until(() => !UIBuildingItem.IsConstructing);
            floor++;
        }
        // A score of 10 is too low for a floor, so the floor count and the score must stay
        // unchanged.
        GamePanel.Instance.Score = 10;
        Assert.Equal("|" + Text("not_enough_money"), Toast(() => cell.OnBtnConstruct()));
        Assert.Equal(floor, User.BuildingFloor[b]);
        Assert.Equal(10, GamePanel.Instance.Score);

        var popup = BuildingUpgradePopup.Instance;
        var current = panel.Current;
        int level = User.BuildingLevel[current.index];
        popup.Show();
        Assert.Equal("|" + Text("not_enough_money"), Toast(() => popup.OnBtnUpgrade()));
        Assert.Equal(level, User.BuildingLevel[current.index]);
        popup.OnBtnCancel();
        // Forcing the level to MAX_LEVEL makes Show toast max_level and leave the popup hidden.
        User.BuildingLevel[current.index] = BuildingPanel.MAX_LEVEL;
        Assert.Equal("|" + Text("max_level"), Toast(() => popup.Show()));
        Assert.False(popup.Visible);
        // Both the saved level and the panel's cached level are restored, along with the score.
        User.BuildingLevel[current.index] = level;
        current.level = level;
        GamePanel.Instance.Score = 1000;
    }

    [Fact]
    public void MissionClaim_EveryTierOfAGemMission_ThenDone()
    {
        var popup = MissionPopup.Instance;
        var data = DataManager.Mission.GetData(3);
        // Setting counter Mission[2] to the final goal, with MissionComplete[3] cleared, makes
        // every tier of mission 3 claimable.
        User.Mission[2] = data.goals.Last();
        User.MissionComplete[3] = 0;
        popup.Show();
        var row = popup.scroller.GetComponentsInChildren<UIMissionItem>()[3];
        int gem = User.Gem;
        // Each click claims exactly one tier, toasting that tier's reward and raising the
        // completed count by one.
        for (int tier = 0; tier < data.goals.Length; tier++)
        {
            Assert.True(row.btnReward.interactable);
            Assert.Equal(Text("message_mission_complete") + "|" + Text("get_gems", data.rewards[tier]), Toast(() => row.OnBtnClicked()));
            Assert.Equal(tier + 1, User.MissionComplete[3]);
        }
        // The gem total must grow by the sum of all tier rewards.
        Assert.Equal(gem + data.rewards.Sum(), User.Gem);
        Assert.False(row.btnReward.gameObject.activeSelf);
        Assert.Equal(data.goals.Last().ToString(), row.txtDesc.text);
        Assert.False(popup.Check(3));
    }

    [Fact]
    public void TicketDates_ExpiryDay_LastDayOncePerDay()
    {
        var panel = GamePanel.Instance;
        long now = TimeManager.CurrentTime;
        int today = TimeManager.GetDate(now, true), gem = User.Gem;
        // A ticket bought 30 days ago that expires today, with no login recorded, pays nothing and
        // shows the EVENT button.
        User.BoughtTicket30Days = TimeManager.AddDate(now, true, -30);
        User.BoughtTicket30DaysExpire = today;
        User.Ticket30DaysLogin = 0;
        panel.Check30Days();
        Assert.Equal(gem, User.Gem);
        Assert.Equal("EVENT", panel.txt30Days.text);
        Assert.True(panel.btn30Days.interactable);

        // The last day, already paid today: nothing more, and the button is back.
        User.BoughtTicket30DaysExpire = TimeManager.AddDate(now, true, 1);
        User.Ticket30DaysLogin = today;
        panel.Check30Days();
        Assert.Equal(gem, User.Gem);
        Assert.Equal("EVENT", panel.txt30Days.text);
    }

    [Fact]
    public void MetricFormatting_ScoreLabel()
    {
        var panel = GamePanel.Instance;
        panel.Score = 1234567;
        // The wait lets the score label catch up with the new value.
        Run(0.6f);
        Assert.Equal("1,234,567", panel.txtScore.text);
        panel.Score = 2e21;
        Run(0.6f);
        // The value 2e21 is shown in millions: 2e21 / 1e6 = 2,000,000,000,000,000, followed by M.
        Assert.Equal("2,000,000,000,000,000M", panel.txtScore.text);
        panel.Score = 1000;
    }
}
