/*
 * Loads building rows from a sheet and derives per-level figures from them: income, capacity and
 * upgrade cost each grow geometrically with the building's level, which is read once from the
 * current user's saved levels and cached.
 */
using System;
using UnityEngine;

public class BuildingData : BaseDataContainer<BuildingData.Data>
{
    public const float UPGRADE_PRICE_RATE = 1.06f;
    public const float UPGRADE_INCOME_RATE = 1.05f;
    public const float UPGRADE_CAPACITY_RATE = 1.055f;

    public class Data : BaseData
    {
        private const string FORMAT_NAME = "building_{0:00}";

        // DB컬럼 위치
        private const int INDEX_BASE_PRICE = 2;
        private const int INDEX_BASE_INCOME = 3;
        private const int INDEX_BASE_CAPACITY = 4;
        private const int INDEX_BASE_UPGRADE = 5;
        private const int INDEX_ICON = 6;
        private const int INDEX_FLOOR = 7;
        private const int INDEX_SPRITE_START = 8;

        // 속성
        public double price;
        public double income;
        public double capacity;
        public double upgrade;
        public string icon;
        public int floor;
        public string[] spriteName;
        public string name;

        // 변수
        private int _level = -1;
        /// <summary>
        /// Read lazily from UserData.Current.BuildingLevel by seq, clamped to
        /// 0..BuildingPanel.MAX_LEVEL and cached; -1 marks not yet read, and the setter stores
        /// values unclamped.
        /// </summary>
        public int level
        {
            get 
            {
                if (_level == -1)
                    _level = Mathf.Clamp(UserData.Current.BuildingLevel[this.seq], 0, BuildingPanel.MAX_LEVEL);

                return _level; 
            }
            set 
            {
                _level = value;
            }
        }

        override public void Init(string docName, int seq)
        {
            base.Init(docName, seq);

            int row = seq + 1;
            price = GoogleDocAPI.GetValue<double>(docName, row, INDEX_BASE_PRICE);
            income = GoogleDocAPI.GetValue<double>(docName, row, INDEX_BASE_INCOME);
            capacity = GoogleDocAPI.GetValue<double>(docName, row, INDEX_BASE_CAPACITY);
            upgrade = GoogleDocAPI.GetValue<double>(docName, row, INDEX_BASE_UPGRADE);
            icon = GoogleDocAPI.GetValue<string>(docName, row, INDEX_ICON);
			floor = GoogleDocAPI.GetValue<int>(docName, row, INDEX_FLOOR);
            // One sprite name per floor from consecutive columns, e.g. floor 3 reads columns 8, 9
            // and 10.
            spriteName = new string[floor];
            for (int i = 0; i < floor; i++)
                spriteName[i] = GoogleDocAPI.GetValue<string>(docName, row, INDEX_SPRITE_START + i);

            name = GoogleDocsLocalization.Instance.Get(string.Format(FORMAT_NAME, this.index));
        }

        public double Income()
        {
            // Example: income 100 at level 2 gives 100 × 1.05² = 110.25.
            return income * Math.Pow(UPGRADE_INCOME_RATE, level);
        }

        public double Capacity()
        {
            // Example: capacity 100 at level 2 gives 100 × 1.055² × 3 ≈ 333.9.
            return capacity * Math.Pow(UPGRADE_CAPACITY_RATE, level) * (level+1);
        }

        public double NextIncome()
        {
            return income * Math.Pow(UPGRADE_INCOME_RATE, level + 1);
        }

        public double NextCapacity()
        {
            return capacity * Math.Pow(UPGRADE_CAPACITY_RATE, level + 1) * (level + 2);
        }

        public double Upgrade()
        {
            // Example: upgrade 1000 at level 3 gives 1000 × 1.06³ ≈ 1191.0.
            return upgrade * Math.Pow(UPGRADE_PRICE_RATE, level);
        }

        public bool IsFull(long time)
        {
            // Full needs both all floors built for this index and income over the elapsed time
            // exceeding capacity; with the numbers above, time 200 gives 100 × 0.017 × 200 = 340 >
            // 333.9.
            return this.floor == UserData.Current.BuildingFloor[this.index] && Income() * 0.017f * time > Capacity();
        }
    }

}
