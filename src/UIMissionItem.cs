/*
 * Scroller cell for one tiered mission. MissionComplete holds how many tiers have been claimed,
 * Progress reads the matching counter from the save, and Check turns the two into stars, goal text
 * and the state of the reward button. OnBtnClicked either runs the linked action for the Share,
 * GoogleStore and Login missions while their goal is unmet, or claims the current tier's gem or
 * roll reward; either way it then calls Check again. FixedUpdate keeps the daily timer text
 * current between checks.
 */
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;
using EnhancedUI;

public class UIMissionItem : EnhancedScrollerCellView
{
    public Image imgBackground;
    public Text txtTitle;
    public Text txtDesc;
    public Image imgIcon;
    public Image[] imgStars;
    public Button btnReward;
    public Text txtReward;

    private MissionData.Data data;
    /// <summary>
    /// Set by Check: true when the current tier's goal is met or every tier has been claimed;
    /// OnBtnClicked uses it to choose between action and claim.
    /// </summary>
    private bool clear;

    public void SetData(int dataIndex, MissionData.Data data)
    {
        this.data = data;
        imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];
        imgIcon.sprite = data.type == MissionData.eType.Gem ? 
            SpriteManager.Instance.ShopGems[0] : 
            SpriteManager.Instance.ShopRolls[0];

        var len = this.data.goals.Length;
        // imgStars must hold five images; one star is shown per goal, so goals can have at most
        // five entries.
        for (int i = 0; i < 5; i++)
            imgStars[i].gameObject.SetActive(i < len);

        Check();
    }


    private void FixedUpdate()
    {
        // dataIndex is the scroller row, not data.index, so this runs on whichever row sits at the
        // daily mission's position.
        if (dataIndex == (int)eMission.Daily)
        {
            var seconds = UserData.Current.MissionDaily5Min;
            // The seconds shown are capped at 300.
            txtDesc.text = string.Format("{0}/{1} {2}", seconds > 300 ? 300 : seconds, data.goals[0], GoogleDocsLocalization.Instance.Get("second"));
        }
    }
    /// <summary>
    /// Progress of a mission, also read by MissionPopup.Check.
    /// </summary>
    public static int Progress(int index)
    {
        switch (index)
        {
            case (int)eMission.Daily: return UserData.Current.MissionDaily5Min;
            case (int)eMission.PVP: return UserData.Current.PVPWin;
            case (int)eMission.Building: return UserData.Current.BuildingCount;
            case (int)eMission.UpgradeDice: return UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE];
            case (int)eMission.Capacity: return UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER];
            case (int)eMission.Share: return UserData.Current.Share;
            case (int)eMission.GoogleStore: return UserData.Current.Mission[(int)eQuest.DOGGYPOP];
            case (int)eMission.Login: return UserData.Current.LoginType == UserData.LOGIN_FACEBOOK ? 1 : 0;
            // Any other mission reads the generic Mission array, one slot below its mission index.
            default: return UserData.Current.Mission[index - 1];
        }
    }

    public void Check()
    {
        var level = UserData.Current.MissionComplete[data.index];
        var progress = Progress(data.index);

        var star = 0;
        // Claimed tiers light their star white, and the rest up to five are black.
        for (; star < level; star++)
            imgStars[star].color = Color.white;

        for (; star < 5; star++)
            imgStars[star].color = Color.black;

        if (level < data.goals.Length)
        {
            btnReward.gameObject.SetActive(true);
            var goal = data.goals[level];
            if (data.index == (int)eMission.Daily)
            {
                txtTitle.text = string.Format(data.desc, TimeManager.GetMinute(goal, false));
                txtDesc.text = string.Format("{0}/{1} {2}", progress, data.goals[level], GoogleDocsLocalization.Instance.Get("second"));
            }
            else
            {
                txtTitle.text = string.Format(data.desc, goal);
                txtDesc.text = string.Format("{0}/{1}", progress, data.goals[level]);
            }
            // Example: goals {100, 300}, one tier claimed and progress 250 shows "250/300", lights
            // one star and leaves clear false, so the claim button is disabled.
            clear = progress >= data.goals[level];

            if (data.index == (int)eMission.Share || data.index == (int)eMission.GoogleStore || data.index == (int)eMission.Login)
            {
                // For these three missions an unmet goal turns the button into a link to the
                // action, with the icon hidden and the text inset 10 instead of 50.
                if(!clear)
                {
                    btnReward.interactable = true;
                    switch (data.index)
                    {
                        case (int)eMission.Share: txtReward.text = GoogleDocsLocalization.Instance.Get("share"); break;
                        case (int)eMission.GoogleStore: txtReward.text = GoogleDocsLocalization.Instance.Get("go"); break;
                        case (int)eMission.Login: txtReward.text = GoogleDocsLocalization.Instance.Get("login"); break;
                    }
                    var offsetMin = txtReward.rectTransform.offsetMin;
                    offsetMin.x = 10;
                    txtReward.rectTransform.offsetMin = offsetMin;
                    imgIcon.gameObject.SetActive(false);
                }
                else
                {
                    btnReward.interactable = clear;
                    txtReward.text = data.rewards[level].ToString();
                    var offsetMin = txtReward.rectTransform.offsetMin;
                    offsetMin.x = 50;
                    txtReward.rectTransform.offsetMin = offsetMin;
                    imgIcon.gameObject.SetActive(true);
                }
            }
            else
            {
                btnReward.interactable = clear;
                txtReward.text = data.rewards[level].ToString();
                var offsetMin = txtReward.rectTransform.offsetMin;
                offsetMin.x = 50;
                txtReward.rectTransform.offsetMin = offsetMin;
                imgIcon.gameObject.SetActive(true);
            }
        }
        else
        {
            // All tiers are claimed, so the last goal is shown and the button is hidden.
            var goal = data.goals[level - 1];
            if (data.index == (int)eMission.Daily)
            {
                txtTitle.text = string.Format(data.desc, TimeManager.GetMinute(goal, false));
                txtDesc.text = string.Format("{0}/{1} {2}", progress, data.goals[level - 1], GoogleDocsLocalization.Instance.Get("second"));
            }
            else
            {
                txtTitle.text = string.Format(data.desc, goal);
                txtDesc.text = progress.ToString();
            }

            btnReward.gameObject.SetActive(false);
            clear = true;
        }
    }

    public void OnBtnClicked()
    {
        SoundManager.Instance.Play("button");
        if (data.index == (int)eMission.Share || data.index == (int)eMission.GoogleStore || data.index == (int)eMission.Login)
        {
            if (!clear)
            {
                switch (data.index)
                {
                    case (int)eMission.Share: OptionPopup.Instance.OnBtnShare(); break;
                    case (int)eMission.GoogleStore: GamePanel.Instance.OnBtnPromotion(); break;
                    case (int)eMission.Login: OptionPopup.Instance.OnBtnFacebookLogin(); break;
                }
                Check();
                return;
            }
        }
        // The reward is read at the level before the increment, so the tier just claimed is the
        // one paid out.
        var level = UserData.Current.MissionComplete[data.index];
        UserData.Current.MissionComplete[data.index]++;
        if (data.type == MissionData.eType.Gem)
        {
            UserData.Current.Gem += data.rewards[level];
            UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("message_mission_complete"),
                GoogleDocsLocalization.Instance.Format("get_gems", data.rewards[level]), UIMessage.eIcon.None);
        }
        else
        {
            UserData.Current.Rolls += data.rewards[level];
            // Only the roll reward is sent to the server here.
            UserController.UpdateScore(new pBase(), (BaseProtocol res) => { });
            UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("message_mission_complete"),
                GoogleDocsLocalization.Instance.Format("get_rolls", data.rewards[level]), UIMessage.eIcon.None);
        }

        Check();
        GamePanel.Instance.CheckQuest(-1);
    }
}
