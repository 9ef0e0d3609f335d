/// <summary>
/// Mission indexes, in the order of the MissionNew rows and of UIMissionItem.Progress.
/// </summary>
public enum eMission
{
    Daily = 0,
    RealEstateProfits = 1,
    DepositRising = 2,
    StockRising = 3,
    TaxRefund = 4,
    PVP = 5,
    Building = 6,
    UpgradeDice = 7,
    Capacity = 8,
    Share = 9,
    GoogleStore = 10,
    Login = 11,
}

/// <summary>
/// Counters of UserData.Mission kept for actions outside the board.
/// </summary>
public enum eQuest
{
    DOGGYPOP = 11,
}

/// <summary>
/// Build indexes of the scenes.
/// </summary>
public enum Scene
{
    Loading = 0,
    Lobby = 1,
}
