/*
 * Shows the average frame rate in a Text every updateInterval seconds, colored red below 10,
 * yellow below 30, else green.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class HUDFPS : MonoBehaviour {

	public float updateInterval = 0.5f;

	float accum;
	int frames;
	float timeleft;

	Text txtFPS;

	// Use this for initialization
	void Start () {
		txtFPS = GetComponent<Text> ();
		timeleft = updateInterval;
	}
	
	// Update is called once per frame
	void Update () {
		timeleft -= Time.deltaTime;
		// With timeScale 1, thirty frames of 1/60 s each add 60, so dividing by the frame count
		// later shows a mean of 60.
		accum += Time.timeScale / Time.deltaTime;
		frames++;

		if (timeleft <= 0.0) {
			float FPS = accum / frames;
			txtFPS.text = System.String.Format("{0:F2}", FPS);
			if (FPS < 10)
				txtFPS.color = Color.red;
			else if (FPS < 30)
				txtFPS.color = Color.yellow;
			else
				txtFPS.color = Color.green;

			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
