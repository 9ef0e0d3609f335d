/// <summary>
/// Popup shown and closed through BasePopup only.
/// </summary>
public class FamePopup : BasePopup<FamePopup>
{
}
