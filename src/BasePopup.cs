/*
 * Gives popup components a shared way to show, animate and hide themselves. Show and Close each
 * set time to duration, and Update then plays a short scale pulse on the child "Box" transform
 * before either settling it at full size or deactivating the object. Every shown popup is added to
 * a static list, and ClosePopup closes the last entry. Because the list is static in a generic
 * class, each T has its own list, so ClosePopup only reaches popups of that same type.
 */
using UnityEngine;

/// <summary>
/// 팝업 공용 클래스
/// </summary>
public class BasePopup<T> : SSingleton<T> where T : MonoBehaviour
{
    private static System.Collections.Generic.List<BasePopup<T>> list = new System.Collections.Generic.List<BasePopup<T>>();
    protected Transform tm;
    protected Transform box;
    protected float time = 0;
    protected bool show = false;
    protected bool animate = true;
    protected float duration = 0.15f;

    public delegate void EventHandler();
    public event EventHandler OnOK;
    public event EventHandler OnCancel;

    public bool Visible
    {
        get { return this.show; }
    }

    protected virtual void Awake()
    {
        // Sets the singleton instance here, so it is available before Start deactivates the
        // object.
        _instance = this as T;

        tm = transform;
        box = tm.Find("Box");
        if (box != null)
            box.localScale = Vector3.one * 0.01f;

        Vector3 localPosition = tm.localPosition;
        localPosition.x = 0;
        tm.localPosition = localPosition;
    }

    protected virtual void Start()
    {
        // A popup shown before its first Start keeps running; any other popup is hidden on load.
        if (!this.show)
            this.gameObject.SetActive(false);
    }

    protected virtual void Update()
    {
        // With animation off there is no pulse: a shown popup snaps to scale 1 and a closed one
        // hides on the next frame.
        if (!this.animate)
        {
            if (this.show)
            {
                box.localScale = Vector3.one;
                time = 0f;
            }
            else
            {
                gameObject.SetActive(false);
            }
            return;
        }

        if (time > 0)
        {
            // Scale rises to a peak and falls back over duration seconds. For example, with
            // duration 0.15 and time 0.075, sin(pi/2) = 1, so the scale is 1.05.
            box.localScale = Vector3.one * (1f + Mathf.Sin(Mathf.PI * time / duration) * 0.05f);

            time -= Time.deltaTime;
            // A countdown that lands exactly on 0 would stall in neither branch, so it is pushed
            // below zero to finish on the next frame.
            if (time == 0)
                time = -1;
        }
        else if (time < 0)
        {
            if (this.show)
            {
                box.localScale = Vector3.one;
                time = 0;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    protected virtual void Close()
    {
        time = duration;
        this.show = false;
        this.OnOK = null;
        this.OnCancel = null;

        list.Remove(this);
    }
    
    public virtual void OnBtnOK()
    {
        // The handler is read before Close clears the events, and it runs afterwards, so it can
        // show this popup again without its new handlers being wiped.
        var okHandler = OnOK;
        Close();

        if (okHandler != null)
			okHandler();
    }

    public void OnBtnCancel()
    {
        var cancelHandler = OnCancel;
        SSingleton<SoundManager>.Instance.Play("button");
        Close();

        if (cancelHandler != null)
            cancelHandler();
    }

    protected virtual void OnBtnClose()
    {
        Close();
    }

    virtual public void Show()
    {
        time = duration;
        this.show = true;
        this.gameObject.SetActive(true);
        box.localScale = Vector3.one;

        // Listed once however often it is shown, so one Close takes it off.
        if (!list.Contains(this))
            list.Add(this);
    }

    /// <summary>
    /// 가장 위 팝업 닫기
    /// </summary>
    /// <returns>닫은 팝업이 있으면 true</returns>
    public static bool ClosePopup()
    {
        if(list.Count > 0)
        {
            // Closes the most recently added popup. A popup that is shown again keeps its earlier
            // place in the list.
            list[list.Count-1].Close();
            return true;
        }
        return false;
    }

    public static int Count { get { return list.Count; } }
}
