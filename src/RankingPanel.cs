/*
 * Lists leaderboard entries in a recycling scroller across three tabs, each mapped to a ranking
 * type, and remembers each tab's scroll offset.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class RankingPanel : SSingleton<RankingPanel>, IEnhancedScrollerDelegate
{
	static int current = 1;
	/// <summary>
	/// Tab index to ranking type: tab 0 is type 3, tab 1 is type 1, tab 2 is type 4; tab 1 is the
	/// default.
	/// </summary>
	static int[] rankingtype = new int[] { 3, 1, 4 };

	public static int Current { get { return current; } private set { current = value; } }

	public static int RankingType { get { return rankingtype[Current]; } }

	public EnhancedScroller scroller;
	public EnhancedScrollerCellView prefab;

	public Toggle[] buttons;

	public Text txtDesc;

	float[] scrollPosition = new float[3];

	private void Awake()
	{
		UserController.onRankingChanged += () =>
			{
				scroller.ReloadData(true, 0);
				if(RankingType == 4)
					scroller.ScrollPosition = Mathf.Max(0, UserController.UserIndex - 4) * 60;
			};
		scroller.Delegate = this;
	}

	public void OnBtnTab(int index)
	{
		// Saves the old tab's offset first so returning to it restores the position.
		scrollPosition[Current] = scroller.ScrollPosition;
		Current = index;
		
		scroller.ReloadData(true, 0);
		scroller.ScrollPosition = scrollPosition[Current];

		// Fetches the full list when none is held, otherwise only refreshes scores.
		if(UserController.Ranking.Count == 0)
			UserController.GetRanking(new pBase(), null);
		else
			UserController.UpdateScore(new pBase(), null);

		txtDesc.gameObject.SetActive(index == 0);
	}

	private void OnEnable()
	{
		IgaworksManager.Retention("Ranking", string.Empty);
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return UserController.Ranking.Count;
	}
	
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		// Fixed row height, matching the 60 used when scrolling to the player.
		return 60;
	}
	
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		UIRankingItem cellView = scroller.GetCellView(prefab) as UIRankingItem;
		cellView.SetData(dataIndex);
		return cellView;
	}
}
