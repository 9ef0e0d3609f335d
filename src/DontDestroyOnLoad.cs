/*
 * Keeps the first object of each name across scene loads; any later object with that name destroys
 * itself in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
	private static Dictionary<string, DontDestroyOnLoad> instances = new Dictionary<string, DontDestroyOnLoad>();

	private void Awake()
	{
		if (!instances.ContainsKey(base.name))
		{
			instances.Add(base.name, GetComponent<DontDestroyOnLoad>());
			Object.DontDestroyOnLoad(base.gameObject);
		}
		else
		{
			Object.DestroyImmediate(base.gameObject);
		}
	}
}
