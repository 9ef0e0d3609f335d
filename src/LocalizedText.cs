/*
 * On start, fills the sibling Text with the string GoogleDocsLocalization returns for key, putting
 * param in its {0} slot when isFormat is set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class LocalizedText : MonoBehaviour {

	public string key;
	public bool isFormat;
	public string param;

	// Use this for initialization
	void Start () {
		Text txt = GetComponent<Text> ();
		if(isFormat)
			txt.text = string.Format(GoogleDocsLocalization.Instance.Get(key), param);
		else
			txt.text = GoogleDocsLocalization.Instance.Get(key);
	}
}
