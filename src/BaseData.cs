/*
 * Base records for sheet rows read through GoogleDocAPI. Init stores seq and reads row seq + 1, so
 * seq 0 reads row 1.
 */
using UnityEngine;
using CloudMacaca;
using System;

public class BaseData
{
	protected const int INDEX_INDEX = 1;

	public int seq;

	public int index;

	public virtual void Init(string docName, int seq)
	{
		this.seq = seq;
		index = GoogleDocAPI.GetValue<int>(docName, this.seq + 1, INDEX_INDEX, 0);
	}
}
public class BaseData<TType>
{
	protected const int INDEX_TYPE = 1;

	protected const int INDEX_INDEX = 2;

	public int seq;

	public int index;

	public TType type;

	public virtual void Init(string docName, int seq)
	{
		this.seq = seq;
		string value = GoogleDocAPI.GetValue<string>(docName, this.seq + 1, INDEX_TYPE, 0);
		// Enum.Parse throws ArgumentException if the text names no TType member.
		type = (TType)Enum.Parse(typeof(TType), value);
		index = GoogleDocAPI.GetValue<int>(docName, this.seq + 1, INDEX_INDEX, 0);
	}
}
