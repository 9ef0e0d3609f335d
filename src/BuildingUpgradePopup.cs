/*
 * Shows the cost and effect of raising the selected building one level and applies the upgrade.
 * Show loads the building and its saved level, Refresh fills in current and next-level figures and
 * caches the price, and OnBtnUpgrade charges that cached price before advancing the level.
 */
using UnityEngine;
using UnityEngine.UI;
using SoldeFen;


public class BuildingUpgradePopup : BasePopup<BuildingUpgradePopup>
{
	public Image imgBuilding;
	public Text txtName;
	public Text txtPrice;

	public Text[] txtLevel;
	public Text[] txtIncome;
	public Text[] txtCapacity;

	private BuildingData.Data data;
	private double price;

	public override void Show()
	{
		data = BuildingPanel.Instance.Current;
		// The saved level replaces whatever level the panel's entry held.
		data.level = UserData.Current.BuildingLevel[data.index];
		
		if(data.level >= BuildingPanel.MAX_LEVEL)
		{
			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("max_level"));
			return;
		}

		txtName.text = BuildingPanel.Instance.Current.name;
		imgBuilding.sprite = SpriteManager.Instance[data.icon];

		base.Show();
		Refresh();
	}

	private void Refresh()
	{
		// Levels display one higher than stored: stored level 3 shows Lv 4 now and Lv 5 next.
		txtLevel[0].text = string.Format("Lv {0}", (data.level + 1));
		txtLevel[1].text = string.Format("Lv {0}", (data.level + 2));

		txtIncome[0].text = GoogleDocsLocalization.Instance.Format("building_income", data.Income().ToMetricPrefixString(18));
		txtIncome[1].text = GoogleDocsLocalization.Instance.Format("building_income", data.NextIncome().ToMetricPrefixString(18));

		txtCapacity[0].text = data.Capacity().ToMetricPrefixString(18);
		txtCapacity[1].text = data.NextCapacity().ToMetricPrefixString(18);

		// Cached so OnBtnUpgrade charges exactly the price on screen.
		price = data.Upgrade();
		txtPrice.text = price.ToMetricPrefixString(18);
	}

	public void OnBtnUpgrade()
	{
		if(data.level >= BuildingPanel.MAX_LEVEL)
			return;

		if(UserData.Current.Money < price)
		{
			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_money"));
		}
		else
		{
			// Collects from the building panel before the level changes.
			BuildingPanel.Instance.Collect(false);
			// Charges the shown price before Refresh moves it to the next level.
			GamePanel.Instance.Score -= price;

			// Saved and local levels rise together, since Refresh and the max-level check read the
			// local one.
			UserData.Current.BuildingLevel[data.index]++;
			data.level++;

			BuildingPanel.Instance.Refresh();
			Refresh();
			
			SoundManager.Instance.Play("construct");

			// Reaching the cap closes the popup; otherwise it stays open for another upgrade.
			if(data.level >= BuildingPanel.MAX_LEVEL)
			{
				UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("max_level"));
				OnBtnCancel();

			}else
				UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("message_building_upgrade_success"));
		}
	}
}
