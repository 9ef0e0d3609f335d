using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Board tile. Type codes are tens digit = effect and units digit = variant (see GamePanel);
/// the face is the sprite "room_NN" of SpriteManager, "room_back" while turned down.
/// </summary>
public class UIRoom : MonoBehaviour
{
    private const float TURN_DURATION = 0.2f;
    private const float PASS_DURATION = 0.15f;

    public Image imgRoom;
    public Text txtValue;

    private int type;
    private bool up;

    public int Index { get; set; }

    /// <summary>
    /// Setting records the code as OrigType; an upgrade tile (62) shows as a build tile (61)
    /// while no building is finished.
    /// </summary>
    public int Type
    {
        get { return type; }
        set
        {
            OrigType = value;
            type = (value == 62 && UserData.Current.BuildingCount == 0) ? 61 : value;
            Refresh();
        }
    }

    public int OrigType { get; private set; }

    /// <summary>
    /// Money tiles (tens 1 and 3): the unit digit times the larger of 1000 and 1% of the league
    /// limit. Rate tiles (tens 2): the unit digit times 0.01. Others: 0.
    /// </summary>
    public double Value
    {
        get
        {
            switch (type / 10)
            {
                case 1:
                case 3:
                    return type % 10 * Math.Max(1000, GamePanel.LEAGUE_LIMIT[UserData.Current.League] * 0.01);
                case 2:
                    return type % 10 * 0.01;
                default:
                    return 0;
            }
        }
    }

    public void Turn(bool up)
    {
        this.up = up;
        StartCoroutine(AnimTurn());
    }

    public void Pass()
    {
        StartCoroutine(AnimPass());
    }

    /// <summary>
    /// Shrinks the tile to an edge and back, swapping the face halfway.
    /// </summary>
    private IEnumerator AnimTurn()
    {
        bool swapped = false;
        for (float time = 0f; time < TURN_DURATION; time += Time.deltaTime)
        {
            if (!swapped && time >= TURN_DURATION * 0.5f)
            {
                swapped = true;
                Refresh();
            }
            transform.localScale = new Vector3(Mathf.Abs(Mathf.Cos(Mathf.PI * time / TURN_DURATION)), 1f, 1f);
            yield return null;
        }
        transform.localScale = Vector3.one;
        Refresh();
    }

    private IEnumerator AnimPass()
    {
        for (float time = 0f; time < PASS_DURATION; time += Time.deltaTime)
        {
            transform.localScale = Vector3.one * (1f + Mathf.Sin(Mathf.PI * time / PASS_DURATION) * 0.1f);
            yield return null;
        }
        transform.localScale = Vector3.one;
    }

    private void Refresh()
    {
        imgRoom.sprite = SpriteManager.Instance[up ? string.Format("room_{0:00}", type) : "room_back"];
        txtValue.gameObject.SetActive(up);
        switch (type / 10)
        {
            case 1:
                txtValue.text = string.Format(AppData.FORMAT_MONEY_PLUS, Value);
                break;
            case 2:
                txtValue.text = string.Format("+{0:0%}", Value);
                break;
            case 3:
                txtValue.text = string.Format(AppData.FORMAT_MONEY_MINUS, Value);
                break;
            default:
                txtValue.text = string.Empty;
                break;
        }
    }
}
