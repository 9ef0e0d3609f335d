/*
 * Scroller cell for one building whose floors are bought one at a time. Refresh reads the saved
 * floor count and shows the built floors plus a faded, locked next floor with its price.
 * OnBtnConstruct pays for that floor, bumps the saved count and runs AnimConstruct, which fills
 * the new floor, refreshes, and counts the building as complete once its top floor is built.
 * Static First and Last hold the cells showing building 0 and the building whose index equals
 * BuildingCount; IsConstructing is raised for the length of the fill animation.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

using EnhancedUI.EnhancedScroller;

public class UIBuildingItem : EnhancedScrollerCellView
{
    public Image[] imgFloors;
    public Image imgLock;
    public Text txtPrice;
    public ParticleSystem particle;
    private RectTransform rtmParticle;
    public GameObject objInfo;
    public Text txtName;
    public Text txtLevel;
    public Text txtIncome;
    public Text txtUpgrade;

    /// <summary>
    /// Static, so it is shared by every cell; it is set only while an AnimConstruct coroutine runs.
    /// </summary>
    public static bool IsConstructing = false;

    private BuildingData.Data data;
    private double price;
    private int floor;

    public static UIBuildingItem First { get; private set; }
    public static UIBuildingItem Last { get; private set; }
    public bool IsLast { get { return data.index == UserData.Current.BuildingCount; } }
    private static System.Action onLastChanged;
	/// <summary>
	/// Assigns rather than adds, so only the latest callback is kept.
	/// </summary>
	public static void SetOnLastChanged(System.Action callback)
	{
        onLastChanged = callback;
	}

    public void SetData(int index)
    {
        data = DataManager.Building.GetData(index);
        // Floors beyond this building's count stay hidden; imgFloors must hold at least data.floor
        // images.
        for (int i = data.floor; i < imgFloors.Length; i++)
            imgFloors[i].gameObject.SetActive(false);

        Refresh();
        rtmParticle = particle.transform as RectTransform;

        if(index == 0)
            First = this;
        if (IsLast)
        {
            Last = this;
            if (onLastChanged != null)
                onLastChanged();
        }
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        // floor is the saved count of built floors, which is also the index of the next floor to
        // buy.
        if (floor < data.floor)
        {
            imgFloors[floor].color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            imgLock.transform.SetParent(imgFloors[floor].transform);
            imgLock.rectTransform.anchoredPosition = Vector2.zero;
            if (data.index == 0 && floor == 0)
                price = 0.0;
            else
                price = data.price * Mathf.Pow(1.1f, floor);
            txtPrice.text = string.Format("${0:N0}", price);

            imgLock.gameObject.SetActive(true);

            objInfo.SetActive(false);
        }
        else
        {
            txtName.text = data.name;
            if (data.level >= BuildingPanel.MAX_LEVEL)
            {
                txtLevel.text = string.Format("MAX Lv {0}", 100);
                txtUpgrade.text = "$0";
            }
            else
            {
                txtUpgrade.text = SoldeFen.Utils.ToMetricPrefixString(data.Upgrade(), 18);
                txtLevel.text = string.Format("Lv {0}", data.level + 1);
            }
            txtIncome.text = string.Format("{0}/sec", SoldeFen.Utils.ToMetricPrefixString(data.Income(), 4));
            imgLock.gameObject.SetActive(false);

            objInfo.SetActive(true);
        }
    }

    public void OnBtnConstruct()
    {
        // price is the value set by the last refresh, and it is checked before floor is re-read
        // from the save.
        if (GamePanel.Instance.Score < price)
        {
            UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_money"), UIMessage.eIcon.None);
            return;
        }
        // Re-read from the save; once all floors are built the click returns before anything is
        // charged.
        floor = UserData.Current.BuildingFloor[data.index];
        if (floor >= data.floor)
            return;
            
        // The field floor keeps its pre-increment value, which AnimConstruct uses as the index of
        // the floor being built.
        UserData.Current.BuildingFloor[data.index]++;
        UserData.Current.BuildingIncome[data.index] = TimeManager.CurrentTime;
        SoundManager.Instance.Play("construct");
        StartCoroutine(AnimConstruct());
        
        GamePanel.Instance.Score -= price;
    }

    public void Refresh()
    {
        floor = UserData.Current.BuildingFloor[data.index];
        for (int i = 0; i < data.floor; i++)
        {
            // Index floor is the next, unbuilt floor; it is shown here and then faded and locked
            // by RefreshCellView.
            if (floor >= i)
            {
                imgFloors[i].sprite = SpriteManager.Instance[data.spriteName[i]];
                imgFloors[i].SetNativeSize();
                imgFloors[i].gameObject.SetActive(true);
                imgFloors[i].color = Color.white;
            }
            else
                imgFloors[i].gameObject.SetActive(false);
        }

        RefreshCellView();
    }

    private IEnumerator AnimConstruct()
    {
        IsConstructing = true;
        var time = 0.0f;
        var duration = 0.7f;
        // Taken before Refresh below re-reads floor, which then holds the incremented count.
        Image imgFloor = imgFloors[floor];
        imgFloor.color = Color.white;
        imgFloor.fillAmount = 0.0f;
        imgLock.gameObject.SetActive(false);
        rtmParticle.SetParent(imgFloor.transform);
        particle.Play();
        Vector2 pos = Vector2.zero;
        rtmParticle.anchoredPosition = pos;

        while (time < duration)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            var t = time / duration;
            imgFloor.fillAmount = t;

            // The particle rises with the fill, from 0 up to the image height as t goes from 0 to
            // 1 over 0.7 s.
            pos.y = Mathf.Lerp(0.0f, imgFloor.rectTransform.sizeDelta.y, t);
            rtmParticle.anchoredPosition = pos;
        }

        particle.Stop();
        Refresh();
        // After Refresh, floor equals data.floor only when this construction built the top floor.
        if (floor == data.floor)
        {
            UserData.Current.BuildingCount++;
            BuildingPanel.Instance.Refresh();
            switch (UserData.Current.BuildingCount)
            {
                case 1:
                case 5:
                case 10:
                case 15:
                case 20:
                case 25:
                    IgaworksManager.Retention(string.Format("Building_completed_{0}", UserData.Current.BuildingCount), string.Empty);
                    break;
            }
        }
        if (TutorialPopup.Instance.IsTutorial)
            TutorialPopup.Instance.WakeUp();
        IsConstructing = false;
        GamePanel.Instance.CheckBuilding();
    }
}
