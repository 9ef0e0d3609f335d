/// <summary>
/// Popup shown and closed through BasePopup only.
/// </summary>
public class ItemUpgradePopup : BasePopup<ItemUpgradePopup>
{
}
