/*
 * Shows a title and message in a panel that fades in over 0.2 seconds, stays for at least one
 * second plus an optional delay, then fades out over 0.2 seconds. A single coroutine runs at a
 * time. A Show call while it runs swaps the text and sets the hold timer back to zero. A light
 * image slides right all the time and is moved back to its start point each time a new show
 * begins.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIMessage : SSingleton<UIMessage>
{
    private const float LIGHT_MIN = -250f;
    private const float LIGHT_MAX = 250f;
    private const float LIGHT_SPEED = 500f;

    public Text txtTitle;
    public Text txtMessage;

    public CanvasGroup group;

    public RectTransform imgLight;

    private RectTransform rtm;

    private IEnumerator animShow = null;

    private float showTime;

    public enum eIcon
    {
        None,
    }

    public enum eType
    {
        OK,
    }

    private void Awake()
    {
        // Centers the panel and hides it until the first Show.
        rtm = transform as RectTransform;
        rtm.anchoredPosition = Vector2.zero;

        group.alpha = 0f;
    }

    private void FixedUpdate()
    {
        Vector2 position = imgLight.anchoredPosition;
        // Moves the light right at 500 units per second, even while the panel is hidden.
        position.x += Time.deltaTime * LIGHT_SPEED;
        imgLight.anchoredPosition = position;
    }

    public void Show(string title, string message, int _delay = 0)
    {
        txtTitle.text = title;
        txtMessage.text = message;

        if (animShow == null)
        {
            group.alpha = 0f;
            animShow = AnimShow(_delay);
            StartCoroutine(animShow);
        }
        else
        {
            // Zeroing showTime lengthens the hold only while the coroutine is holding. During the
            // fade-in it is reset anyway, and during the fade-out only the text changes.
            showTime = 0f;
        }
    }

    public void Show(string title, string message, eIcon icon)
    {
        // The icon is ignored, and the delay defaults to 0.
        Show(title, message);
    }

    public void Show(string title, string message, eType type)
    {
        Show(title, message);
    }

    private IEnumerator AnimShow(int delay = 0)
    {
        imgLight.anchoredPosition = new Vector2(LIGHT_MIN, 0f);

        float time = 0f;
        float duration = 0.2f;
        while (time < duration)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            group.alpha = time / duration;
        }
        group.alpha = 1f;

        showTime = 0f;
        duration = 1f;
        while (showTime < duration)
        {
            yield return new WaitForEndOfFrame();
            showTime += Time.deltaTime;
        }

        // The delay is in whole seconds and is added after the one-second hold.
        yield return new WaitForSeconds(delay);

        time = 0f;
        duration = 0.2f;
        while (time < duration)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            group.alpha = 1f - time / duration;
        }

        group.alpha = 0f;

        // Clearing the field lets the next Show start a new coroutine.
        animShow = null;
    }
}
