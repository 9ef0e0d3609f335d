/*
 * List row that shows a name and, for Dev items, passes its stored Index to DevPopup.OnBtnItem
 * when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDevItem : MonoBehaviour
{
    public enum eType
    {
        Dev,
        Docs,
    }

    private eType type;
    public Text txtName;
    public int Index { get; private set; }

    public void Init(string name, int index, eType type)
    {
        txtName.text = name;
        Index = index;
        this.type = type;
    }

    public void OnBtnClick()
    {
        switch (type)
        {
            case eType.Dev: DevPopup.Instance.OnBtnItem(Index); break;
            case eType.Docs: break;
        }
    }
}
