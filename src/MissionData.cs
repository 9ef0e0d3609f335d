/*
 * Loads mission rows, turning each into a type, a tier count and per-tier goals and rewards, with
 * title and description taken from localization keys built from the row index.
 */
using System;

public class MissionData : BaseDataContainer<MissionData.Data>
{
    private const string FORMAT_TITLE = "quest_name_{0:00}";
    private const string FORMAT_DESC = "quest_desc_{0:00}";

    public class Data : BaseData
    {
        // DB컬럼 위치
        private const int INDEX_TYPE = 3;
        private const int INDEX_LEVEL = 4;
        private const int INDEX_GOAL_START = 5;
        private const int INDEX_REWARD_START = 6;

        // 속성
        public eType type;
        public int level;
        public string title;
        public string desc;
        public int[] goals;
        public int[] rewards;

        override public void Init(string docName, int seq)
        {
            base.Init(docName, seq);

            int row = seq + 1;
            string type = GoogleDocAPI.GetValue<string>(docName, row, INDEX_TYPE);
            // Enum.Parse throws when the cell text is not an eType name, Gem or Rolls.
            this.type = (eType)Enum.Parse(typeof(eType), type);

            this.level = GoogleDocAPI.GetValue<int>(docName, row, INDEX_LEVEL);
            this.title = GoogleDocsLocalization.Instance.Get(string.Format(FORMAT_TITLE, this.index));
            this.desc = GoogleDocsLocalization.Instance.Get(string.Format(FORMAT_DESC, this.index));
            goals = new int[this.level];
            rewards = new int[this.level];

            for (int i = 0; i < this.level; i++)
            {
                // Goals and rewards alternate across columns: tier i reads its goal at 5 + 2i and
                // its reward at 6 + 2i, so level 2 reads columns 5, 6, 7 and 8.
                goals[i] = GoogleDocAPI.GetValue<int>(docName, row, INDEX_GOAL_START + (i * 2));
                rewards[i] = GoogleDocAPI.GetValue<int>(docName, row, INDEX_REWARD_START + (i * 2));
            }
        }
    }

    public enum eType
    {
		Gem,
        Rolls
    }

}
