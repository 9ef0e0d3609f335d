/*
 * Shows one building at a time in a snapping scroller, supplies that scroller's cells, and tracks
 * the money each building earns between collections. Start counts the finished buildings and hooks
 * scroller snaps to Refresh(int), which loads the snapped building's data and level. Each
 * TimeManager tick recomputes destIncome for the shown building and finds a full building for the
 * Next button. FixedUpdate eases the displayed income toward destIncome, and Update adds
 * totalIncome to the score every second. Collect, Upgrade and Build change money and user data
 * through the shared current, destIncome and currentIndex fields.
 */
using EnhancedUI.EnhancedScroller;
using SoldeFen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingPanel : SSingleton<BuildingPanel>, IEnhancedScrollerDelegate
{
    public const int MAX_LEVEL = 99;

    public EnhancedScroller scroller;
    public UIBuildingItem prefab;

    public CanvasGroup menu;
    public Text txtName;
    public Text txtIncome;
    public Text txtLevel;
    public Text txtDesc;
    public GameObject txtUnderConstruction;
    public Slider barIncome;
    public GameObject imgNew;
    public GameObject btnBack;

    public Text txtTotalIncome;
    public Text txtNextBuilding;
    public Button btnNext;
    public GameObject particleNext;
    /// <summary>
    /// Set by OnTimeChanged to the lowest-index opened building that is full, and used by OnBtnNext
    /// as its jump target.
    /// </summary>
    int nextIndex;                  // 다음 완료동 인덱스

    public GameObject particleCollect;
    public ParticleSystem particleCoin;

    /// <summary>
    /// Stays -1 until the first snap, because Start's Refresh(0) does not set it. Until then
    /// OnBtnLeft does nothing and OnBtnRight moves to index 0.
    /// </summary>
    private int currentIndex = -1;

    private RectTransform rtm;
    private BuildingData.Data current;

    public bool Visible { get; private set; }
    public BuildingData.Data Current { get { return current; } }

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // 건설 완료된 건물 갯수 계산
        int count = 0;
        // The loop stops at the first mismatch, so count is the length of the leading finished
        // run. If buildings 0 and 1 match but 2 does not, count is 2 even when building 3 matches.
        for (int i = 0; i < DataManager.Building.GetCount(); i++)
        {
            if (DataManager.Building.GetData(i).floor == UserData.Current.BuildingFloor[i])
            {
                count++;
            }
            else
            {
                break;
            }
        }
        UserData.Current.BuildingCount = count;

        scroller.Delegate = this;
        // After a snap the panel redraws for the snapped data index, records it, and clears
        // isMoving so the arrow buttons work again.
        scroller.scrollerSnapped += (
            EnhancedScroller scroller,
            int cellIndex,
            int dataIndex) =>
        {
            Refresh(dataIndex);
            currentIndex = dataIndex;
            isMoving = false;
        };

        // The cell count depends on BuildingCount, so the scroller reloads whenever that value
        // changes.
        UserDataManager.AddIntValueChangedHandler("key_user_building_count", (value) =>
        {
            scroller.ReloadData(true);
        });

        // Sets current before any tick or FixedUpdate reads it.
        Refresh(0);
        TimeManager.Instance.AddTimerHandler(OnTimeChanged);
        scroller.ReloadData();
    }

    /// <summary>
    /// income is the amount on screen; destIncome is the target it eases toward and the amount
    /// Collect pays out.
    /// </summary>
    double income;
    double destIncome;

    double totalIncome;
    float incomeInterval;
    void Update()
    {
        incomeInterval += Time.deltaTime;
        if (incomeInterval >= 1f)
        {
            GamePanel.Instance.Score += totalIncome;
            // Subtracting keeps the leftover fraction of a second, so no time is lost between
            // payouts.
            incomeInterval -= 1f;
        }
    }

    // 동의 초당 돈이 증가하는 연출
    // 동의 층수가 UserData.Current.BuildingFloor 보다 크면 건설중
    private void FixedUpdate()
    {
        // A building whose floor exceeds the user's floor is still under construction and gets no
        // animation.
        if (current.floor > UserData.Current.BuildingFloor[current.index])
        {
            return;
        }

        float deltaTime = Time.fixedDeltaTime;

        if (income != destIncome)
        {
            if (income < destIncome)
            {
                // Each step closes 10 × fixedDeltaTime of the remaining gap. With a step of 0.02
                // that is 20%, so 0 toward 100 goes 20, 36, 48.8, and so on. The clamp stops an
                // overshoot when the factor exceeds 1.
                income += (destIncome - income) * 10 * deltaTime;
                if (income > destIncome)
                {
                    income = destIncome;
                }
            }
            else
            {
                income += (destIncome - income) * 10 * deltaTime;
                if (income < destIncome)
                {
                    income = destIncome;
                }
            }

            txtIncome.text = string.Format("${0:N0}", income);
            // The bar shows income as a fraction of the building's capacity.
            barIncome.value = (float)(income / current.Capacity());
        }
    }

    public void Show()
    {
        Visible = true;
        gameObject.SetActive(true);
        btnBack.SetActive(true);

        // The aura is stopped while the panel is open and restarted in Hide.
        Player.Instance.particleAura.Stop();
    }
    public void Hide()
    {
        // 건축중에는 패널을 닫지 못한다
        if (UIBuildingItem.IsConstructing)
        {
            return;
        }

        Visible = false;

        gameObject.SetActive(false);
        btnBack.SetActive(false);

        Player.Instance.particleAura.Play();

        GamePanel.Instance.AutoRoll();
    }

    // 건설중인 건물도 있으니 정보 갱신
    public void Refresh()
    {
        if (current.floor == UserData.Current.BuildingFloor[current.index])
        {
            txtName.text = current.name;
            txtDesc.text = GoogleDocsLocalization.Instance.Format("building_desc",
                SoldeFen.Utils.ToMetricPrefixString(current.Income(), 13),
                SoldeFen.Utils.ToMetricPrefixString(current.Capacity(), 13));

            // Elapsed time since the last collection. For example, 100 elapsed with Income() of 10
            // gives 100 × 10 × 0.017 = 17, capped at Capacity().
            long time = TimeManager.CurrentTime - UserData.Current.BuildingIncome[current.index];
            // Setting both values together means switching buildings shows the amount at once,
            // with no easing.
            income = destIncome = Math.Min(current.Capacity(), (time * current.Income()) * 0.017f);

            barIncome.value = (float)(income / current.Capacity());

            txtIncome.text = string.Format("${0:N0}", income);
            if (current.level >= MAX_LEVEL)
            {
                // Levels are stored from zero and shown plus one, so a level of 99 reads "MAX Lv
                // 100".
                txtLevel.text = string.Format("MAX Lv {0}", current.level + 1);
            }
            else
            {
                txtLevel.text = string.Format("Lv {0}", current.level + 1);
            }

            txtUnderConstruction.SetActive(false);
            menu.interactable = true;
        }
        else
        {
            // Unfinished building: the panel shows placeholders, disables the menu and zeroes
            // income so FixedUpdate has nothing to animate.
            txtName.text = string.Empty;
            txtDesc.text = string.Empty;
            txtIncome.text = "$0";
            barIncome.value = 0;
            txtLevel.text = "Lv 0";

            txtUnderConstruction.SetActive(true);
            menu.interactable = false;

            income = 0;
            destIncome = 0;
        }

        // 전체 건물 수입 정보
        totalIncome = 0;
        // Sums the first BuildingCount buildings; Update pays this total once per second.
        for (int i = 0; i < UserData.Current.BuildingCount; i++)
        {
            totalIncome += DataManager.Building.GetData(i).Income();
        }
        txtTotalIncome.text = string.Format("Total Income : {0}/sec", SoldeFen.Utils.ToMetricPrefixString(totalIncome, 12));
    }

    // 건물 인덱스로 건물 갱신
    private void Refresh(int index)
    {
        current = DataManager.Building.GetData(index);
        // Copies the user's saved level into the shared data object that the rest of the panel
        // reads.
        current.level = UserData.Current.BuildingLevel[index];
        Refresh();
    }

    // TimeManager 틱 마다 호출
    private void OnTimeChanged(long time)
    {
        long delta;

        delta = TimeManager.CurrentTime - UserData.Current.BuildingIncome[current.index];
        // The collect effect shows while the shown building is full.
        particleCollect.SetActive(current.IsFull(delta));
        // Uses the same formula as Refresh but caps afterward; FixedUpdate then eases income
        // toward this value.
        destIncome = (delta * current.Income()) * 0.017f;
        if (destIncome > current.Capacity())
        {
            destIncome = current.Capacity();
        }

        // 오픈된 건물 중에서 완료된것이 있는지 체크
        bool find = false;
        // The Min keeps the loop within the data list if BuildingCount is larger than it.
        int count = Mathf.Min(DataManager.Building.GetCount(), UserData.Current.BuildingCount);
        for (int i = 0; i < count; i++)
        {
            delta = (TimeManager.CurrentTime - UserData.Current.BuildingIncome[i]);
            BuildingData.Data data = DataManager.Building.GetData(i);
            if (data.IsFull(delta))
            {
                txtNextBuilding.text = data.name;
                nextIndex = i;
                find = true;
                break;
            }
        }
        imgNew.SetActive(find);

        if (!find)
        {
            txtNextBuilding.text = "-";
        }
        else
        {
            // Until the income tutorial is done, hand 0 shows when the full building is not the
            // one on screen and hand 1 when it is.
            if (!UserData.Current.Tutorials[UserData.TUTORIAL_BUILDING_INCOME])
            {
                imgHand[0].SetActive(nextIndex != currentIndex);
                imgHand[1].SetActive(nextIndex == currentIndex);
            }
        }
        btnNext.interactable = find;
        particleNext.SetActive(find);
    }

    // 다음 업글 건물로 이동
    public void OnBtnNext()
    {
        // The snap fires scrollerSnapped, which refreshes the panel for nextIndex.
        scroller.JumpToDataIndex(nextIndex, 0, 0, true, EnhancedScroller.TweenType.immediate, 0, null);
        scroller.Snap();

        btnNext.interactable = false;
        particleNext.SetActive(false);

        if (!UserData.Current.Tutorials[UserData.TUTORIAL_BUILDING_INCOME])
        {
            imgHand[0].SetActive(false);
            imgHand[1].SetActive(false);
        }
    }

    private IEnumerator LazyConstruct(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        // Uses whichever cell view is Last when the delay ends.
        UIBuildingItem.Last.OnBtnConstruct();
    }

    // 신규 건물 건설
    public void Build()
    {
        // If the last cell view already exists, construction starts at once. Otherwise a one-shot
        // callback is registered; it unregisters itself first and then starts construction 0.1
        // seconds later.
        if (UIBuildingItem.Last != null && UIBuildingItem.Last.IsLast)
        {
            UIBuildingItem.Last.OnBtnConstruct();
        }
        else
        {
            UIBuildingItem.SetOnLastChanged(() =>
            {
                UIBuildingItem.SetOnLastChanged(null);
                StartCoroutine(LazyConstruct(0.1f));
            });
        }

        // Jumps to the last cell, the unbuilt building's right after the finished ones.
        scroller.JumpToDataIndex(GetNumberOfCells(scroller) - 1, 0, 0, true, EnhancedScroller.TweenType.immediate, 0, null);
        scroller.Snap();
    }

    // 업글
    public void Upgrade()
    {
        int count = DataManager.Building.GetCount();
        // This local is separate from the field of the same name; the Refresh() call below redraws
        // the building the panel is showing.
        BuildingData.Data current = null;
        for (int i = 0; i < count; i++)
        {
            BuildingData.Data data = DataManager.Building.GetData(i);
            // Picks the lowest-index building in data order whose level is below MAX_LEVEL.
            if (data.level < BuildingPanel.MAX_LEVEL)
            {
                current = data;
                break;
            }
        }

        // Stops when every building is maxed or when the pick is the unbuilt building at index
        // BuildingCount.
        if (current == null || current.index == UserData.Current.BuildingCount)
        {
            return;
        }

        // Upgrade() returns the cost, and the check below compares it with the user's money.
        double money = current.Upgrade();
        if(UserData.Current.Money < money)
        {
            UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_money"));
            return;
        }

        // Both the saved level and the data object are incremented so they stay in step.
        UserData.Current.BuildingLevel[current.index]++;
        current.level++;

        Refresh();

        SoundManager.Instance.Play("construct");

        GamePanel.Instance.Score -= money;
        if (current.level >= MAX_LEVEL)
        {
            UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("max_level"));
        }
        else
        {
            UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("message_building_upgrade_success"));
        }
        scroller.RefreshActiveCellViews();

        GamePanel.Instance.CheckBuilding();

        // Retention events fire at displayed levels 5, 10, 30 and 50, and at 100 as
        // "Upgrade_100over", which is reached when level hits MAX_LEVEL.
        int level = current.level + 1;
        switch (level)
        {
            case 5:
            case 10:
            case 30:
            case 50:
                IgaworksManager.Retention(string.Format("Upgrade_{0}", level), string.Empty);
                break;
            case 100:
                IgaworksManager.Retention(string.Format("Upgrade_{0}over", level), string.Empty);
                break;
        }
    }

    // showCoins == true 이면, 돈이 증가하는 연출 표시
    public void Collect(bool showCoins)
    {
        // Amounts under 1 are ignored, and the collection time is not reset.
        if (destIncome < 1)
        {
            return;
        }

        GamePanel.Instance.Score += destIncome;
        if (showCoins)
        {
            UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("building_money"), GoogleDocsLocalization.Instance.Format("message_money_increase", SoldeFen.Utils.ToMetricPrefixString(destIncome, 18)));
            particleCollect.SetActive(false);

            particleCoin.Stop();
            SoundManager.Instance.Play("building_cash");
            particleCoin.Play();
        }
        // Restarting the collection time zeroes the elapsed time, and FixedUpdate then eases the
        // displayed income down to 0.
        UserData.Current.BuildingIncome[current.index] = TimeManager.CurrentTime;
        destIncome = 0;

        // The first collection completes the income tutorial and hides both hands.
        if (!UserData.Current.Tutorials[UserData.TUTORIAL_BUILDING_INCOME])
        {
            UserData.Current.Tutorials[UserData.TUTORIAL_BUILDING_INCOME] = true;
            imgHand[0].SetActive(false);
            imgHand[1].SetActive(false);
        }
    }

    /// <summary>
    /// Set by the arrow buttons and cleared by the snap handler, so a second press during a move is
    /// ignored.
    /// </summary>
    private bool isMoving;
    public void OnBtnLeft()
    {
        if (!isMoving && currentIndex > 0)
        {
            isMoving = true;
            scroller.JumpToDataIndex(currentIndex - 1, 0.5f, 0.45f, true, EnhancedScroller.TweenType.immediate, 0, null);
            scroller.Snap();
        }
    }

    public void OnBtnRight()
    {
        // The right button may go up to the last cell: the unbuilt building's, or the last
        // building's once all are built.
        if (!isMoving && currentIndex < GetNumberOfCells(scroller) - 1)
        {
            isMoving = true;
            scroller.JumpToDataIndex(currentIndex + 1, 0.5f, 0.55f, true, EnhancedScroller.TweenType.immediate, 0, null);
            scroller.Snap();
        }
    }
    public void TutorialBuild()
    {
        // Starts construction on the First cell view.
        UIBuildingItem.First.OnBtnConstruct();
    }
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Finished buildings plus one for the next unbuilt building, capped at the data count.
        // With 10 buildings and 3 finished that is 4 cells; with all 10 finished it is 10.
        return Mathf.Min(DataManager.Building.GetCount(), UserData.Current.BuildingCount + 1);
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 130;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Takes a recycled view of the prefab and binds it to the data index.
        UIBuildingItem item = scroller.GetCellView(prefab) as UIBuildingItem;
        item.SetData(dataIndex);
        return item;
    }

    /// <summary>
    /// Two tutorial pointers that OnTimeChanged toggles and that OnBtnNext and Collect hide.
    /// </summary>
    public GameObject[] imgHand;
}
