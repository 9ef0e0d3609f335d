/*
 * Scroller cell that only shows the profile sprite it is given.
 */
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;

public class UIPVPProfileItem : EnhancedScrollerCellView
{
    public Image profile;

    public void SetData(Sprite sprite)
    {
        profile.sprite = sprite;
    }
}
