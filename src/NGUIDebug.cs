using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Very basic IMGUI-based debug window. You can log messages to it from anywhere in your code
/// using NGUIDebug.Log("your message"); and it will stay on the screen.
/// </summary>

[AddComponentMenu("NGUI/Internal/Debug")]
public class NGUIDebug : MonoBehaviour
{
	static List<string> mLines = new List<string>();
	static NGUIDebug mInstance = null;

	/// <summary>
	/// Write the specified text to the log window in the upper right corner of the screen.
	/// </summary>

	static public void Log (string text)
	{
		if (Application.isPlaying)
		{
			// Checked before adding, so the log keeps at most 21 lines, dropping the oldest.
			if (mLines.Count > 20) mLines.RemoveAt(0);
			mLines.Add(text);

			if (mInstance == null)
			{
				// Created on first log while playing and kept across scene loads; outside play
				// mode the text goes to the Unity console.
				GameObject go = new GameObject("_NGUI Debug");
				mInstance = go.AddComponent<NGUIDebug>();
				DontDestroyOnLoad(go);
			}
		}
		else Debug.Log(text);
	}

	static public void DrawBounds (Bounds b)	{
		Vector3 center = b.center;
		Vector3 v0 = center - b.extents;
		Vector3 v1 = center + b.extents;
		
		// Draws the XY outline of the box at its center depth, one red line per edge.
		Debug.DrawLine(new Vector3(v0.x, v0.y, center.z), new Vector3(v1.x, v0.y, center.z), Color.red);
		Debug.DrawLine(new Vector3(v0.x, v0.y, center.z), new Vector3(v0.x, v1.y, center.z), Color.red);
		Debug.DrawLine(new Vector3(v1.x, v0.y, center.z), new Vector3(v1.x, v1.y, center.z), Color.red);
		Debug.DrawLine(new Vector3(v0.x, v1.y, center.z), new Vector3(v1.x, v1.y, center.z), Color.red);
	}

	void OnGUI ()
	{
		for (int i = 0, imax = mLines.Count; i < imax; ++i)
		{
			GUILayout.Label(mLines[i]);
		}
	}
}
