/*
 * Keeps a Number and Metric2 pair that only this class can set, beside a static table of ten
 * suffix letters starting at K.
 */
using UnityEngine;

public class MetricNumber
{
	static public string[] Metric = new string[] {"K", "M", "G", "T", "P", "E", "Z", "Y", "X", "V"};
	
	public MetricNumber()
	{
		
	}
	
	public int Number{
		get;
		private set;
	}
	
	public string Metric2{
		get;
		private set;
	}
	
	static public MetricNumber operator +(MetricNumber a, MetricNumber b)
	{
		return a;
	}
}
