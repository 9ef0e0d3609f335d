using UnityEngine;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Mission list. Also counts the daily play seconds of mission 0 on every timer tick, from a
/// fresh count and first tier each day.
/// </summary>
public class MissionPopup : BasePopup<MissionPopup>, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public UIMissionItem prefab;

    protected override void Start()
    {
        base.Start();
        scroller.Delegate = this;
        TimeManager.Instance.AddTimerHandler(OnTimeChanged);
    }

    public override void Show()
    {
        base.Show();
        scroller.ReloadData();
    }

    private void OnTimeChanged(long time)
    {
        int date = TimeManager.GetDate(time, true);
        if (UserData.Current.MissionDaily5MinDate != date)
        {
            UserData.Current.MissionDaily5MinDate = date;
            UserData.Current.MissionDaily5Min = 0;
            UserData.Current.MissionComplete[(int)eMission.Daily] = 0;
        }
        UserData.Current.MissionDaily5Min++;

        if (Check((int)eMission.Daily))
        {
            GamePanel.Instance.CheckQuest((int)eMission.Daily);
            CheckAchievements();
        }
    }

    /// <summary>
    /// True when the mission's next tier is reached and not yet claimed.
    /// </summary>
    public bool Check(int index)
    {
        MissionData.Data data = DataManager.Mission.GetData(index);
        int level = UserData.Current.MissionComplete[data.index];
        return level < data.goals.Length && UIMissionItem.Progress(data.index) >= data.goals[level];
    }

    public bool CheckAll()
    {
        for (int i = 0; i < DataManager.Mission.GetCount(); i++)
        {
            if (Check(i))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Refreshes the shown rows while the list is open.
    /// </summary>
    public void CheckAchievements()
    {
        if (!Visible)
            return;

        foreach (UIMissionItem item in scroller.GetComponentsInChildren<UIMissionItem>())
            item.Check();
    }

    #region EnhancedScroller Callbacks
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return DataManager.Mission.GetCount();
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 100f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        UIMissionItem item = scroller.GetCellView(prefab) as UIMissionItem;
        item.SetData(dataIndex, DataManager.Mission.GetData(dataIndex));
        return item;
    }
    #endregion
}
