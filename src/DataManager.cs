/*
 * Holds the four static data tables and rebuilds them from their named sheets; each field is null
 * until Reset runs, so Reset must precede any lookup.
 */
using UnityEngine;

//dataの 管理


public class DataManager : SSingleton<DataManager>
{
    static public ShopData Shop;
    static public MissionData Mission;
    static public BuildingData Building;
    static public TutorialData Tutorial;

    static public void Reset()
    {
        Shop = new ShopData();
        Mission = new MissionData();
        Building= new BuildingData();
        Tutorial = new TutorialData();

        Shop.Init("Shop");
        Mission.Init("MissionNew");
        Building.Init("Building");
        Tutorial.Init("Tutorial");
    }

}
