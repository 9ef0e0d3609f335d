/// <summary>
/// Popup shown and closed through BasePopup only.
/// </summary>
public class EventPopup : BasePopup<EventPopup>
{
}
