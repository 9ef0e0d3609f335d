/*
 * Shows a text message with an OK button, and optionally a Cancel button, through the singleton
 * instance. The static Show overloads all pass to ShowMessage. It sets which buttons appear,
 * subscribes the callbacks, sets the text and then calls the base Show.
 */
using UnityEngine.UI;
using UnityEngine;

public class MessagePopup : BasePopup<MessagePopup>
{
    public Text txtOK;
    public Text txtCancel;
    public Text txtMessage;
    public Text txtTitle;

    public GameObject btnCancel;

    public enum eButtonStyle
    {
        OK,
        OKCancel,
    }

    static public void Show(string message)
    {
        SSingleton<MessagePopup>.Instance.ShowMessage(message, eButtonStyle.OK, null, null);
    }

    static public void Show(string message, EventHandler onOK)
    {
        SSingleton<MessagePopup>.Instance.ShowMessage(message, eButtonStyle.OK, onOK, null);
    }

    static public void Show(string message, eButtonStyle style, EventHandler onOK, EventHandler onCancel = null)
    {
        SSingleton<MessagePopup>.Instance.ShowMessage(message, style, onOK, onCancel);
    }

    void ShowMessage(string message, eButtonStyle style, EventHandler onOK, EventHandler onCancel)
    {
        // eButtonStyle.OK hides the cancel button and OKCancel shows it. Any other value leaves it
        // as it was.
        switch(style)
        {
            case eButtonStyle.OK:
                {
                    btnCancel.SetActive(false);
                }
                break;
            case eButtonStyle.OKCancel:
                {
                    btnCancel.SetActive(true);
                }
                break;
        }

        // Handlers are added with +=, so showing the popup again before it closes stacks them, and
        // one press runs every handler that was added. Close clears them all.
        if(onOK != null)
            this.OnOK += onOK;

        if (onCancel != null)
            this.OnCancel += onCancel;        

        txtMessage.text = message;

        this.Show();
    }

    protected override void OnBtnClose()
    {
        // The close button behaves like Cancel: it plays the button sound and fires the cancel
        // handlers.
        OnBtnCancel();
    }
}
