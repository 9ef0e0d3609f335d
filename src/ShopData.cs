/*
 * Loads shop rows and builds each item's description and sprite by its type; the Top entries read
 * the current user's PVP rate, so their text and price are fixed at the moment Init runs.
 */
using UnityEngine;

public class ShopData : BaseDataContainer<ShopData.eType, ShopData.Data>
{
    public enum eType
    {
        Rolls,
        Gems,
        Top,

        None,
    }

    public class Data : BaseData<eType>
    {
        // DB컬럼 위치
        private const int INDEX_COUNT = 3;
        private const int INDEX_PRICE = 4;
        private const int INDEX_BONUS = 5;

        // 속성
        public int count;
        public int price;
        public int bonus;
        public string desc;
        public Sprite image;

        public override void Init(string docName, int seq)
        {
            base.Init(docName, seq);

            int row = seq + 1;
            this.count = GoogleDocAPI.GetValue<int>(docName, row, INDEX_COUNT);
            this.price = GoogleDocAPI.GetValue<int>(docName, row, INDEX_PRICE);
            this.bonus = GoogleDocAPI.GetValue<int>(docName, row, INDEX_BONUS);

            switch (this.type)
            {
                case eType.Rolls:
                    this.desc = GoogleDocsLocalization.Instance.Format("shop_item_rolls_desc", count);
                    // Sprites are picked by index from the matching SpriteManager array, so each
                    // array must cover every index of its type.
                    this.image = SpriteManager.Instance.ShopRolls[this.index];
                    break;
                case eType.Gems:
                    // The bonus text receives the total, the base amount and the bonus, e.g. count
                    // 120 with bonus 20 passes 120, 100, 20.
                    if (bonus > 0)
                        this.desc = GoogleDocsLocalization.Instance.Format("shop_item_gems_bonus", count, count - bonus, bonus);
                    else
                        this.desc = GoogleDocsLocalization.Instance.Format("shop_item_gems_desc", count);

                    this.image = SpriteManager.Instance.ShopGems[this.index];
                    break;
                case eType.Top:
                    switch (this.index)
                    {
                        case 0:
                            this.desc = GoogleDocsLocalization.Instance.Get("shop_item_free_charger");
                            break;
                        case 1:
                            this.desc = "Get 1 gem!";
                            break;
                        case 4:
                            // From a rate of 0.9 the max text is shown; below it the text offers
                            // the next step of 0.05.
                            if (UserData.Current.PVPRate >= 0.9f)
                                this.desc = GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade_max", UserData.Current.PVPRate);
                            else
                                this.desc = GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade", UserData.Current.PVPRate, UserData.Current.PVPRate + 0.05f);

                            // Replaces the sheet price with 10 × 2 to the power (rate − 0.5) /
                            // 0.05, truncated to int; a rate of 0.5 gives 10.
                            this.price = 10 * (int)Mathf.Pow(2, (UserData.Current.PVPRate - 0.5f) / 0.05f);
                            break;
                        default:
                            // Other Top rows show the count as a dollar amount with group
                            // separators, e.g. 1500 becomes $1,500.
                            this.desc = string.Format("${0:N0}", count);
                            break;
                    }
                    this.image = SpriteManager.Instance.ShopTop[this.index];
                    break;
            }
        }
    }
}
