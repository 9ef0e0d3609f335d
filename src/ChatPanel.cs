/*
 * Chat panel singleton that adds incoming lines to one text field and forwards the user's messages
 * and nickname changes to SimpleChatListener. Awake resets its position, clears the log and starts
 * hidden.
 */
using SoldeFen;
using UnityEngine;
using UnityEngine.UI;

public class ChatPanel : SSingleton<ChatPanel>
{
    public Text txtChat;
    public Scrollbar scrollbar;
    public InputField inputMessage;
    public InputField inputNickname;

    public bool Visible { get; private set; }

    private RectTransform rtm;

    private void Awake()
    {
        _instance = this;

        rtm = transform as RectTransform;
        // Resets x to 0 and keeps the current y.
        rtm.anchoredPosition = new Vector2(0, rtm.anchoredPosition.y);

        txtChat.text = string.Empty;
        Hide();
    }

    public void OnChatSubmit(string chat)
    {
        Submit();
    }

    public void OnNicknameSubmit(string nickname)
    {
        nickname = nickname.Trim();
        // A name needs at least 2 characters after trimming; longer names are cut to 8, so
        // "abcdefghij" becomes "abcdefgh".
        if (nickname.Length > 1)
        {
            if (nickname.Length > 8)
            {
                UserData.Current.Name = nickname.Substring(0, 8);
            }
            else
            {
                UserData.Current.Name = nickname;
            }

            SimpleChatListener.Instance.ChangeName();
        }
    }

    public void MessageRichText(string sender, string message)
    {
        // The existing text comes first, so each new line is appended at the end, with the sender
        // in cyan.
        txtChat.text = string.Format("{2}<color=#66ffff>{0}: </color> {1}\n", sender, message, txtChat.text);
    }

    private void ScrollToBottom()
    {
        scrollbar.value = 0;
    }

    private void Submit()
    {
        string message = inputMessage.text.Trim();
        if (inputMessage.text.Length > 0)
        {
            // Whitespace-only input is not sent but still clears the field.
            if (message.Length > 0)
            {
                SimpleChatListener.Instance.Send(message);
            }
            inputMessage.text = string.Empty;
            ScrollToBottom();
        }
    }

    public void Show()
    {
        Visible = true;
        ScrollToBottom();

        gameObject.SetActive(true);
    }
    public void Hide()
    {
        Visible = false;

        gameObject.SetActive(false);
    }
}
