/*
 * Share popup that, when shown, waits briefly, captures the screen region between two marker
 * transforms and writes it as a PNG to persistent storage. OnBtnOK shares that file with text and
 * a link, updates a share counter with analytics events and then runs the base OK behaviour. Close
 * frees the captured texture.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SoldeFen;

public class SharePopup : BasePopup<SharePopup>
{
	public enum ePlace
	{
		Main,
		Rebirth,
		Real,
	}

	public Text txtName;
	public Text txtMoney;
	public RectTransform imgNews;
	public Canvas canvas;
	
	public Transform[] tmPoints;

	private Texture2D shot;

	public override void Show()
	{
		base.Show();

		txtName.text = UserData.Current.Name;
		txtMoney.text = string.Format("${0:N0}", UserData.Current.Money);
		
		StartCoroutine(ShareScreenshot());
	}

	private IEnumerator ShareScreenshot()
	{
		// The short wait lets the popup content render, and ReadPixels must run after the frame
		// has finished drawing.
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForEndOfFrame();

		Vector2 topLeft = RectTransformUtility.WorldToScreenPoint(Camera.main, tmPoints[0].position);
		Vector2 bottomRight = RectTransformUtility.WorldToScreenPoint(Camera.main, tmPoints[1].position);
		// Screen y grows upward, so the top-left marker has the larger y; with top-left (100, 800)
		// and bottom-right (500, 200) the rect starts at (100, 200) and is 400 by 600.
		Rect rt = new Rect(topLeft.x, bottomRight.y, bottomRight.x - topLeft.x, topLeft.y - bottomRight.y);
		shot = new Texture2D((int)rt.width, (int)rt.height, TextureFormat.RGB24, false);
		shot.ReadPixels(rt, 0, 0);
		shot.Apply();

		byte[] data = shot.EncodeToPNG();
		string destination = Path.Combine(Application.persistentDataPath, "towerkings.png");
		File.WriteAllBytes(destination, data);
	}

	protected override void Close()
	{
		base.Close();
		// Clearing the reference makes OnBtnOK return early until the next capture finishes.
		Destroy(shot);
		shot = null;
	}

	public override void OnBtnOK()
	{
		// Nothing is shared until this showing's capture has been written.
		if (shot == null)
			return;
		string destination = Path.Combine(Application.persistentDataPath, "towerkings.png");

		// 分享公用接口
		NativeShare.ShareWithImage("我们一起玩 \"Tower Kings\"", destination, "https://www.taptap.com/app/YOUR_APP_ID", "Share via");

		// 分享打点
		if (++UserData.Current.ShareRecord < 5)
		{
			// Same milestones as the options share: numbered events for counts 1 to 4, a
			// first-time event at 1, 5over at 5, nothing after.
			if (UserData.Current.ShareRecord == 1)
				IgaworksManager.FirstTimeExperience("Share_record_1", "");
			IgaworksManager.Retention(string.Format("Share_record_{0}", UserData.Current.ShareRecord), "");
		}
		else if (UserData.Current.ShareRecord == 5)
			IgaworksManager.Retention("Share_record_5over", "");

		base.OnBtnOK();
	}
}
