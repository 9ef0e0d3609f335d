/*
 * Example typed container with two types. Each row adds count and price from columns 3 and 4,
 * after the base type and index columns.
 */
using CloudMacaca;
using UnityEngine;

public class SampleData : BaseDataContainer<SampleData.eType, SampleData.Data>
{
	public enum eType
	{
		Type1,
		Type2
	}

	public class Data : BaseData<eType>
	{
		private const int INDEX_COUNT = 3;

		private const int INDEX_PRICE = 4;

		public int count;

		public int price;

		public string desc;

		public Sprite image;

		public override void Init(string docName, int seq)
		{
			base.Init(docName, seq);
			// This is the same row the base Init read, seq + 1.
			int row = seq + 1;
			count = GoogleDocAPI.GetValue<int>(docName, row, INDEX_COUNT, 0);
			price = GoogleDocAPI.GetValue<int>(docName, row, INDEX_PRICE, 0);
			switch (type)
			{
			case eType.Type1:
				break;
			case eType.Type2:
				break;
			}
		}
	}
}
