// Tests of the buildings and the battle.
using System.Linq;
using SoldeFen;
using UnityEngine;
using Xunit;

public class BuildingBattleTests : GameTest
{
    public BuildingBattleTests(Game game) : base(game) { }

    [Fact]
    public void BuildFloors_Complete_Upgrade_IncomeCollect_Browse()
    {
        var panel = BuildingPanel.Instance;
        int b = User.BuildingCount;
        var data = DataManager.Building.GetData(b);
        GamePanel.Instance.Score = 1e9;
        panel.Show();
        for (int floor = User.BuildingFloor[b]; floor < data.floor; floor++)
        {
            // The first building's first floor is free; each floor costs a tenth more than the one before.
            Assert.Equal(b, User.BuildingCount);
            double cost = b == 0 && floor == 0 ? 0 : data.price * System.Math.Pow(1.1, floor), money = GamePanel.Instance.Score;
            Assert.Equal($"${cost:N0}", UIBuildingItem.Last.txtPrice.text);
            UIBuildingItem.Last.OnBtnConstruct();
            Assert.Equal(floor + 1, User.BuildingFloor[b]);
            Assert.Equal(money - cost, GamePanel.Instance.Score, 1);
            Until(() => !UIBuildingItem.IsConstructing);
        }
        Assert.Equal(b + 1, User.BuildingCount);
        Assert.Equal(b + 1, UIBuildingItem.Last.dataIndex);
        double total = Enumerable.Range(0, b + 1).Sum(i => DataManager.Building.GetData(i).Income());
        Assert.Equal($"Total Income : {System.Math.Truncate(total):N0}/sec", panel.txtTotalIncome.text);
        Run(1);
        var rooms = GamePanel.Instance.tmRooms.GetComponentsInChildren<UIRoom>();
        Assert.All(rooms.Where(r => r.OrigType == 62), r => Assert.Equal(62, r.Type));

        // Full of income: the next button goes to it and collecting pays it out.
        for (int i = 0; i <= b; i++)
            User.BuildingIncome[i] = TimeManager.CurrentTime - (i == b ? 1000000 : 0);
        Run(1.1f);
        Assert.Equal(data.name, panel.txtNextBuilding.text);
        Assert.True(panel.btnNext.interactable);
        panel.OnBtnNext();
        Assert.Equal(data.name, panel.txtName.text);
        Until(() => panel.particleCollect.activeSelf, 1.5f);
        double score = GamePanel.Instance.Score;
        string toast = Toast(() => panel.Collect(true));
        Assert.Equal(Text("building_money") + "|" + Text("message_money_increase", System.Math.Truncate(data.Capacity()).ToString("N0")), toast);
        Assert.Equal(score + data.Capacity(), GamePanel.Instance.Score, 3);

        // The upgrade popup charges the price it shows.
        var popup = BuildingUpgradePopup.Instance;
        int level = User.BuildingLevel[b];
        popup.Show();
        Assert.Equal($"Lv {level + 1}", popup.txtLevel[0].text);
        Assert.Equal(data.Upgrade().ToMetricPrefixString(18), popup.txtPrice.text);
        score = GamePanel.Instance.Score;
        double price = data.Upgrade();
        Assert.Equal("|" + Text("message_building_upgrade_success"), Toast(() => popup.OnBtnUpgrade()));
        Assert.Equal(level + 1, User.BuildingLevel[b]);
        Assert.Equal(score - price, GamePanel.Instance.Score, 3);
        popup.OnBtnCancel();

        // An upgrade tile on the board upgrades the first building below the top level.
        int first = User.BuildingLevel[0];
        panel.Hide();
        Assert.Equal("|" + Text("message_building_upgrade_success"), Toast(() => MoveTo(62)));
        Assert.Equal(first + 1, User.BuildingLevel[0]);

        // Browsing: right to the building under construction, left back.
        panel.Show();
        panel.OnBtnNext();
        panel.OnBtnRight();
        Assert.True(panel.txtUnderConstruction.activeSelf);
        Assert.Equal("", panel.txtName.text);
        panel.OnBtnLeft();
        Assert.Equal(data.name, panel.txtName.text);
        panel.Hide();

        // Every building built: the build tiles turn into upgrade tiles and stay so when a league
        // change redraws the board.
        User.BuildingCount = DataManager.Building.GetCount();
        GamePanel.Instance.CheckBuilding();
        Run(1);
        GamePanel.Instance.Score = GamePanel.LEAGUE_LIMIT[1];
        GamePanel.Instance.OnBtnLeague(1);
        Run(1);
        Assert.DoesNotContain(rooms, r => r.Type == 61);
        Assert.Equal(7, rooms.Count(r => r.Type == 62));
        GamePanel.Instance.OnBtnLeague(0);
        User.BuildingCount = b + 1;
        GamePanel.Instance.Score = 1000;
    }

    [Fact]
    public void Battle_BetPickWinLose_AllIn_LossPopupAdHalfGemsFull()
    {
        var pvp = PVPPanel.Instance;
        var panel = GamePanel.Instance;
        float rate = User.PVPRate;
        int wins = User.PVPWin;
        panel.Score = 1000;
        pvp.Show();
        Assert.Equal("100", pvp.txtBet.text);
        User.PVPRate = 1;
        pvp.OnBtnSelect(0);
        Assert.Equal(Text("pvp_result_win", "100"), pvp.txtResult.text);
        Assert.Equal(1100, panel.Score);
        Assert.Equal(wins + 1, User.PVPWin);
        Until(() => !pvp.Visible, 4);

        // A loss that leaves money takes the bet and offers nothing.
        User.PVPRate = 0;
        panel.Score = 1000;
        pvp.Show();
        pvp.OnBtnSelect(1);
        Assert.Equal(Text("pvp_result_lose", "100"), pvp.txtResult.text);
        Assert.Equal(900, panel.Score);
        Until(() => !pvp.Visible, 4);
        Assert.False(PVPAdPopup.Instance.Visible);

        // All in and lost: the popup gives half back for an ad.
        pvp.Show();
        double all = User.Money;
        pvp.OnBtnAllIn();
        Assert.Equal(Text("message_allin", Utils.ToMetricPrefixString(all)), MessagePopup.Instance.txtMessage.text);
        MessagePopup.Instance.OnBtnOK();
        Assert.Equal(Utils.ToMetricPrefixString(all), pvp.txtBet.text);
        Assert.False(pvp.btnAllIn.interactable);
        pvp.OnBtnSelect(0);
        Assert.Equal(0, panel.Score);
        Until(() => PVPAdPopup.Instance.Visible, 3);
        Until(() => PVPAdPopup.Instance.btnAd.interactable, 1);
        PVPAdPopup.Instance.OnBtnAd();
        Assert.Equal(all / 2, panel.Score);
        Until(() => !PVPAdPopup.Instance.Visible && !pvp.Visible, 3);

        // Lost down to nothing: five gems give it all back.
        panel.Score = 1;
        pvp.Show();
        pvp.OnBtnSelect(0);
        Until(() => PVPAdPopup.Instance.Visible, 3);
        User.Gem = 12;
        Assert.Equal("|" + Text("message_recover_money", "1"), Toast(() => PVPAdPopup.Instance.OnBtnGem()));
        Assert.Equal(7, User.Gem);
        Assert.Equal(1, panel.Score);
        User.PVPRate = rate;
        panel.Score = 1000;
    }
}
