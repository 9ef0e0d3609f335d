/*
 * Profile popup that fills its labels from UserData each time it is shown: name, picture, money,
 * high score, league text copied from GamePanel, PVP win rate, locale flag and a count of
 * buildings. ReloadCar then shows the car for the current player upgrade level and, unless that is
 * the last car, the next one.
 */
using UnityEngine;
using UnityEngine.UI;
using SoldeFen;

public class ProfilePopup : BasePopup<ProfilePopup>
{
	public RawImage imgProfile;
	public Image imgFlag;
	public Text txtName;
	public Text txtMoney;
	public Image[] imgCar;
	public Text[] txtCarName;
	public Text[] txtCarDesc;
	public GameObject[] nextCar;
	public Text txtHighScore;
	public Text txtLeague;
	public Text txtPVP;
	public Text txtBuilding;
	public GameObject imgHand;
	private int dev;

	public override void Show()
	{
		base.Show();

		txtName.text = UserData.Current.Name;
		if (UserData.Image != null)
			imgProfile.texture = UserData.Image;

		txtMoney.text = Utils.ToMetricPrefixString(UserData.Current.Money);
		txtHighScore.text = Utils.ToMetricPrefixString(UserData.Current.HighScore);
		txtLeague.text = GamePanel.Instance.txtLeague.text;
		// A total of zero shows 0% rather than dividing by zero; otherwise wins over total is
		// formatted as a percentage with two decimals, so 3 wins of 8 gives 37.50 percent.
		txtPVP.text = UserData.Current.PVPTotal == 0 ? "0%" : string.Format("{0:P2}", (float)UserData.Current.PVPWin / UserData.Current.PVPTotal);
		imgFlag.sprite = SpriteManager.Instance.GetSpriteFromAtlas("Atlas/flags", UserData.Current.Locale);
		// An empty locale hides the flag.
		imgFlag.gameObject.SetActive(UserData.Current.Locale.Length > 0);
		
		int count = 0;
		// Counts buildings whose stored floor equals the floor value in the building data table.
		for (int i = 0; i < DataManager.Building.GetCount(); i++)
		{
			if (DataManager.Building.GetData(i).floor == UserData.Current.BuildingFloor[i])
				count++;
		}

		txtBuilding.text = count.ToString();
		
		GamePanel.Instance.imgHand[GamePanel.HAND_0].SetActive(false);
		// The hint hand shows only while the first car is unupgraded, at least 10 gems are held,
		// and the car button tutorial is unfinished.
		imgHand.SetActive(UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] == 0 && UserData.Current.Gem >= 10 && !UserData.Current.Tutorials[UserData.TUTORIAL_CAR_BUTTON]);

		ReloadCar();
	}

	public void ReloadCar()
	{
		// The upgrade level doubles as the index into texPlayer and the car_NN localisation key,
		// e.g. level 3 reads car_03.
		int index = UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER];
		txtCarName[0].text = GoogleDocsLocalization.Instance.Get(string.Format("car_{0:00}", index));
		imgCar[0].sprite = Player.Instance.texPlayer[index];
		// The description parameter is half the level: level 3 gives 1.5, and the next car's slot
		// gives 2.
		txtCarDesc[0].text = GoogleDocsLocalization.Instance.Format("popup_profile_car_desc", index * 0.5f);

		// At the last texture there is no next car, so both next-car objects are hidden.
		if (index == Player.Instance.texPlayer.Length - 1)
		{
			nextCar[0].SetActive(false);
			nextCar[1].SetActive(false);
		}
		else
		{
			txtCarName[1].text = GoogleDocsLocalization.Instance.Get(string.Format("car_{0:00}", index + 1));
			imgCar[1].sprite = Player.Instance.texPlayer[index + 1];
			txtCarDesc[1].text = GoogleDocsLocalization.Instance.Format("popup_profile_car_desc", (index + 1f) * 0.5f);
		}
	}

	public void OnBtnShare()
	{
		SharePopup.Instance.Show();
	}

	public void OnBtnDev()
	{

	}
}
