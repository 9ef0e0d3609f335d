// Stand-in for the chat service listener: one local room, shown in ChatPanel.
public class SimpleChatListener
{
    private static SimpleChatListener instance;

    public static SimpleChatListener Instance
    {
        get
        {
            if (instance == null)
                instance = new SimpleChatListener();
            return instance;
        }
    }

    public void Send(string message)
    {
        ChatPanel.Instance.MessageRichText(UserData.Current.Name, message);
    }

    /// <summary>
    /// Takes the player's new name and announces it in the room.
    /// </summary>
    public void ChangeName()
    {
        ChatPanel.Instance.MessageRichText("Room", UserData.Current.Name + " joined");
    }
}
