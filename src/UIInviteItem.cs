/*
 * Invite list row that alternates its background sprite by row parity, shows a name and exposes a
 * selection toggle.
 */
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;
using EnhancedUI;

public class UIInviteItem : EnhancedScrollerCellView
{
    public Image imgBackground;
    public Text txtName;
    public Toggle toggle;

    public void SetData(int dataIndex, string name)
    {
        imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];
        txtName.text = name;
    }
}
