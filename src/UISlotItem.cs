/*
 * Scroller cell that shows a roll count, for example "X 5" for 5.
 */
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;
using EnhancedUI;

public class UISlotItem : EnhancedScrollerCellView
{
	public Text txtDice;
    
    public void SetData(int rolls)
    {
		txtDice.text = string.Format("X {0}", rolls);
    }
}
