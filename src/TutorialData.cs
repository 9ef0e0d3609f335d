/*
 * Loads tutorial steps from a sheet: each row gives the screen positions of the text, hand and
 * hole plus two flags, while both texts come from localization keys built from the row index.
 */
using UnityEngine;

public class TutorialData : BaseDataContainer<TutorialData.Data>
{
    public class Data : BaseData
    {
        private const string FORMAT_TUTORIAL = "tutorial_{0:00}";
        private const string FORMAT_TUTORIAL_WAIT = "tutorial_wait_{0:00}";

        private const int INDEX_TEXT = 2;
        private const int INDEX_TEXT_WAIT = 3;
        private const int INDEX_TEXT_POS = 4;
        private const int INDEX_HAND_POS = 6;
        private const int INDEX_HAND_ANGLE = 8;
        private const int INDEX_HOLE_POS = 11;
        private const int INDEX_HOLE_SIZE = 13;
        private const int INDEX_WAIT = 15;
        private const int INDEX_NO_COVER = 16;

        // 속성
        public string text;
        public string waitText;
        public Vector2 textPos;
        public Vector2 handPos;
        public Vector3 handAngle;
        public Vector2 holePos;
        public Vector2 holeSize;

        public bool wait;
        public bool noCover;

        override public void Init(string docName, int seq)
        {
            base.Init(docName, seq);

            // 데이터 로드
            int row = seq + 1;
            // The row is seq + 1, so sequence 0 uses sheet row 1; index 5 reads keys tutorial_05
            // and tutorial_wait_05.
            this.text = GoogleDocsLocalization.Instance.Get(string.Format(FORMAT_TUTORIAL, this.index));
            this.waitText = GoogleDocsLocalization.Instance.Get(string.Format(FORMAT_TUTORIAL_WAIT, this.index));
            // Each vector takes consecutive columns from its start index: text position 4-5, hand
            // position 6-7, hand angle 8-10, hole position 11-12 and hole size 13-14.
            this.textPos = new Vector2(GoogleDocAPI.GetValue<float>(docName, row, INDEX_TEXT_POS), GoogleDocAPI.GetValue<float>(docName, row, INDEX_TEXT_POS + 1));
            this.handPos = new Vector2(GoogleDocAPI.GetValue<float>(docName, row, INDEX_HAND_POS), GoogleDocAPI.GetValue<float>(docName, row, INDEX_HAND_POS + 1));
            this.handAngle = new Vector3(GoogleDocAPI.GetValue<float>(docName, row, INDEX_HAND_ANGLE), GoogleDocAPI.GetValue<float>(docName, row, INDEX_HAND_ANGLE + 1), GoogleDocAPI.GetValue<float>(docName, row, INDEX_HAND_ANGLE + 2));
            this.holePos = new Vector2(GoogleDocAPI.GetValue<float>(docName, row, INDEX_HOLE_POS), GoogleDocAPI.GetValue<float>(docName, row, INDEX_HOLE_POS + 1));
            this.holeSize = new Vector2(GoogleDocAPI.GetValue<float>(docName, row, INDEX_HOLE_SIZE), GoogleDocAPI.GetValue<float>(docName, row, INDEX_HOLE_SIZE + 1));
            // Only a cell value of exactly 1 sets a flag; 0, 2 or any other number leaves it
            // false.
            this.wait = GoogleDocAPI.GetValue<int>(docName, row, INDEX_WAIT) == 1;
            this.noCover = GoogleDocAPI.GetValue<int>(docName, row, INDEX_NO_COVER) == 1;
        }
    }
}
