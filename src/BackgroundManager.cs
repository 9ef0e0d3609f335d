/*
 * Shows a random background on a SpriteRenderer and can put back the sprite it replaced. The
 * static Instance gives other code access to it. Each change first records the current sprite, so
 * Restore undoes only the latest change.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour {

	public static BackgroundManager Instance { get; private set; }

	public Sprite[] backgrounds;
	public Sprite[] backgroundsTrip;

	SpriteRenderer sr;

	Sprite lastBackground;

	int lastBack = -1;
	int lastTrip = -1;

	void Awake () {
		Instance = this;
		sr = GetComponent<Renderer> () as SpriteRenderer;
        Change ();

	}

    

	public void Change () {
		lastBackground = sr.sprite;
		int rand;
		do {
			rand = Random.Range (0, backgrounds.Length);
		} while (rand == lastBack && backgrounds.Length > 1);
		lastBack = rand;
		sr.sprite = backgrounds [lastBack];
	}

	public void Change (Sprite sprite) {
		lastBackground = sr.sprite;
		sr.sprite = sprite;
	}

	public void ChangeTrip () {

            lastBackground = sr.sprite;
            int rand;
            do
            {
                rand = Random.Range(0, backgroundsTrip.Length);
            } while (rand == lastTrip && backgroundsTrip.Length > 1);
            lastTrip = rand;
            sr.sprite = backgroundsTrip[lastTrip];

    }

	public void Restore () {
		sr.sprite = lastBackground;
	}
}
