/*
 * Loads every row of a sheet into memory once, and Init does nothing after IsInitialized is set.
 * The row count is the length of the A2 column array, and entry j becomes a new TData initialised
 * with seq j. The typed container files each item under its parsed type and caches per-type
 * counts, while the untyped one keeps a single list.
 */
using CloudMacaca;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseDataContainer<TType, TData> where TType : struct, IComparable, IFormattable, IConvertible where TData : BaseData<TType>, new()
{
	protected Dictionary<TType, List<TData>> dict = new Dictionary<TType, List<TData>>();

	protected Dictionary<TType, int> dictCount = new Dictionary<TType, int>();

	public bool IsInitialized
	{
		get;
		protected set;
	}

	public virtual void Init(string docName)
	{
		if (!IsInitialized)
		{
			// An empty list is made for every enum member first, so GetList and GetCount work for
			// a type with no rows.
			Array values = Enum.GetValues(typeof(TType));
			for (int i = 0; i < values.Length; i++)
			{
				dict.Add((TType)values.GetValue(i), new List<TData>());
			}
			// The row count comes from column A starting at A2, below the header row, and seq runs
			// from 0 to that count minus 1.
			string[] array = GoogleDocAPI.GetArray<string>(docName, new GDCellRange("A2", GDRanageDirection.Collumn), 0);
			for (int j = 0; j < array.Length; j++)
			{
				TData val = new TData();
				val.Init(docName, j);
				dict[val.type].Add(val);
			}
			for (int k = 0; k < values.Length; k++)
			{
				dictCount.Add((TType)values.GetValue(k), dict[(TType)values.GetValue(k)].Count);
			}
			IsInitialized = true;
		}
	}

	public virtual List<TData> GetList(TType type)
	{
		return dict[type];
	}

	/// <summary>
	/// index is the position in that type's list, not the item's own index field.
	/// </summary>
	public virtual TData GetData(TType type, int index)
	{
		return dict[type][index];
	}

	public virtual int GetCount(TType type)
	{
		return dictCount[type];
	}
}
public abstract class BaseDataContainer<TData> where TData : BaseData, new()
{
	protected int count;

	protected List<TData> list = new List<TData>();

	public bool IsInitialized
	{
		get;
		protected set;
	}

	public virtual void Init(string docName)
	{
		if (!IsInitialized)
		{
			string[] array = GoogleDocAPI.GetArray<string>(docName, new GDCellRange("A2", GDRanageDirection.Collumn), 0);
			for (int i = 0; i < array.Length; i++)
			{
				TData val = new TData();
				val.Init(docName, i);
				list.Add(val);
			}
			count = list.Count;
			IsInitialized = true;
		}
	}

	public virtual TData GetData(int index)
	{
		return list[index];
	}

	public virtual int GetCount()
	{
		return count;
	}
}
