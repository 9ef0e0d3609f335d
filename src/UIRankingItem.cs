/*
 * Scroller cell for one leaderboard row. SetData picks the pRanking entry for its row and stamps
 * its rank, and RefreshCellView draws the background, rank, name, money, flag and photo from that
 * entry.
 */
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;
using EnhancedUI;

public class UIRankingItem : EnhancedScrollerCellView
{
    public Image imgBackground;
    public Text txtRanking;
    public RawImage imgPhoto;
    public Text txtName;
    public Text txtMoney;
    public Image imgFlag;

    private pRanking ranking;

    public void SetData(int dataIndex)
    {
        ranking = UserController.Ranking[dataIndex];
        if(RankingPanel.RankingType == 4)
            ranking.Ranking = UserController.StartRanking + dataIndex + 1;
        else
            ranking.Ranking = dataIndex + 1;
        RefreshCellView();
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        if (ranking == null)
            return;

        // The player's own row uses bar 2; other rows alternate between bars 0 and 1 by rank
        // parity.
        imgBackground.sprite = SpriteManager.Instance.RankingBar[ranking.UserID == UserData.Current.ID ? 2 : ranking.Ranking % 2];
        txtRanking.text = string.Format("{0}", ranking.Ranking);
        txtName.text = ranking.Name;
        txtMoney.text = RankingPanel.RankingType == 3 ?
            ranking.Money.ToString("N0") : SoldeFen.Utils.ToMetricPrefixString(ranking.Money, 18);
        imgFlag.sprite = SpriteManager.Instance.GetSpriteFromAtlas("Atlas/flags", ranking.Locale);
        // Entries with an empty Locale hide the flag.
        imgFlag.gameObject.SetActive(ranking.Locale.Length > 0);

        // The guest picture shows until the profile photo finishes loading.
        imgPhoto.texture = SpriteManager.Instance.GuestPicture;
        if (ranking.PictureURL.Length > 0)
		{
            ranking.LoadProfile((pRanking r) =>
            {
                // A cell reused for another row since the load began keeps that row's picture.
                if (r == ranking)
                    imgPhoto.texture = r.Photo;
            });
		}
    }
}
