/*
 * Tutorial overlay that steps through entries of the tutorial table. ShowTutorial advances Current
 * and lays out the message, hand and highlight hole for that step, or finishes and hides at the
 * last step. OnBtnClicked first performs the game action tied to the current step, then advances.
 * The popup registers itself as Instance in Awake, and Show reveals it only while a tutorial is
 * running.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour
{
	private const int REWARD = 100;

	public static TutorialPopup Instance { get; private set; }

	public bool Visible { get { return gameObject.activeInHierarchy; } }

	public bool IsTutorial { get; private set; }
	public TutorialData.Data currentData;

	public GameObject imgCover;
	public Text txtMessage;
	public RectTransform rtmText;
	public UITutorialHand hand;
	public RectTransform rtmHole;

	public int Current { get; private set; }
	
	private Image imgBackground;
	private RectTransform rtm;

	private void Awake()
	{
		Instance = this;

		imgBackground = GetComponent<Image>();
		rtm = (RectTransform)transform;
		rtm.anchoredPosition = Vector2.zero;
	}

	// Use this for initialization
	void Start()
	{
		Current = UserData.Current.Tutorial;
		
		// not first tutorial
		Current = DataManager.Tutorial.GetCount();
		
		IsTutorial = Current < DataManager.Tutorial.GetCount();

		if (IsTutorial)
		{
			UserData.Current.Tutorial = DataManager.Tutorial.GetCount();
			ShowTutorial();
		}
		else
			Hide();
	}

	private void ShowTutorial()
	{
		// Reaching the last index ends the tutorial and stores the full count as progress.
		if (Current == DataManager.Tutorial.GetCount() - 1)
		{
			// 新手教學最後一步
			IsTutorial = false;
			UserData.Current.Tutorial = DataManager.Tutorial.GetCount();
			Hide();
			return;
		}

		// Pre-increment: Current becomes the index of the step being shown, which OnBtnClicked
		// later switches on.
		currentData = DataManager.Tutorial.GetData(++Current);
		
		txtMessage.text = currentData.wait ? currentData.waitText : currentData.text;
		rtmText.anchoredPosition = currentData.textPos;
		hand.Set(currentData.handPos, currentData.handAngle);
		
		rtmHole.anchoredPosition = currentData.holePos;
		rtmHole.sizeDelta = currentData.holeSize;

		// Wait steps show waitText with no cover, hand or hole, and noCover turns off the
		// background raycast so clicks pass through to the game.
		imgCover.SetActive(!currentData.wait);
		hand.gameObject.SetActive(!currentData.wait);
		rtmHole.gameObject.SetActive(!currentData.wait);
		imgBackground.raycastTarget = !currentData.noCover;
	}
	
	/// <summary>
	/// 輪盤、OK
	/// </summary>
	public void OnBtnClicked()
	{
		// Runs the action for the step on screen before ShowTutorial moves on; steps past 4 only
		// advance.
		switch (Current)
		{
		case 0:
			UIDice.Instance.Roll();
			break;
		case 1:
			SoundManager.Instance.Play("button");
			BuildingPanel.Instance.Show();
			break;
		case 2:
			BuildingPanel.Instance.TutorialBuild();
			break;
		case 3:
			BuildingPanel.Instance.Hide();
			break;
		case 4:
			UIDice.Instance.Roll();
			GamePanel.Instance.Score += 10000;
			GamePanel.Instance.imgHand[GamePanel.HAND_2].SetActive(true);
			break;
		default:
			break;
		}
		ShowTutorial();
	}

	// 喚醒教學
	public void WakeUp()
	{
		if (!IsTutorial)
			return;

		// Restores the full presentation of the current step, showing its normal text even on a
		// wait step.
		hand.Set(currentData.handPos, currentData.handAngle);
		txtMessage.text = currentData.text;
		imgCover.SetActive(true);
		hand.gameObject.SetActive(true);
		rtmHole.gameObject.SetActive(true);
		imgBackground.raycastTarget = true;
	}

	public void Show()
	{
		if (IsTutorial)
			gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
