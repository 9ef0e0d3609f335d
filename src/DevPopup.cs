/// <summary>
/// Developer menu; nothing opens it, so a row click only closes it.
/// </summary>
public class DevPopup : BasePopup<DevPopup>
{
    public void OnBtnItem(int index)
    {
        Close();
    }
}
