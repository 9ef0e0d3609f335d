/*
 * Moves and animates the board token. Init places it on a starting room. Move walks it one room
 * per pip, sliding the outer transform between rooms, then calls the callbacks registered through
 * AddOnMoved with the final room. A separate endless coroutine started in Start bobs the inner
 * sprite transform. Change swaps the sprite to match the player upgrade level.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;


public class Player : MonoBehaviour
{
    public delegate void PlayerHandler(UIRoom room);

    protected Transform tm;
    public Transform tmPlayer;
    public Sprite[] texPlayer;

    public Image imgPlayer;

    public ParticleSystem particle;
    public ParticleSystem particleAura;

    public static Player Instance { get; protected set; }
    public UIRoom Room { get; protected set; }


    public int Position
    {
        // Room is null after Awake, so reading Position before Init throws.
        get { return Room.Index; }
    }
    public int LastPosition { get; protected set; }

    protected Vector3 vecStart = new Vector3(-300.0f, -468.0f, -1.0f);

	#region MonoBehaviour
	protected void Awake()
	{
		Instance = this;

        tm = transform;
        Room = null;
	}

    protected void Start()
    {
        StartCoroutine(PlayerAnimation());
        Change();
    }
    #endregion

    #region public

    public void Init(UIRoom start)
    {
        Room = start;
        tm.position = Room.transform.position;
    }

    protected IEnumerator PlayerAnimation()
    {
        float duration = 0.5f;
        var pos = tmPlayer.localPosition;
        while (true)
        {
            var time = 0.0f;
            while (time < duration)
            {
                // Mathf.Lerp clamps its t to 0..1, so the negative half of each sine wave holds y
                // at 0 and the sprite only hops upward; over 0.5 s the phase runs to 5π, which
                // gives two and a half hops per loop.
                pos.y = Mathf.Lerp(0.0f, 3.0f, Mathf.Sin(time / duration * Mathf.PI * 5));
                yield return new WaitForFixedUpdate();
                time += Time.fixedDeltaTime;

                tmPlayer.localPosition = pos;
            }
        }
    }

    public void Move(UIRoom[] rooms, int dice)
    {
        // Recorded before the coroutine starts, because Position changes with each step.
        LastPosition = Position;
        StartCoroutine(AnimMove(rooms, dice));
    }

    /// <summary>
    /// Steps one room per pip; the modulo wraps the index, so with 24 rooms index 23 plus one goes
    /// to 0.
    /// </summary>
    protected IEnumerator AnimMove(UIRoom[] rooms, int dice)
    {
        var time = 0.0f;
        var duration = 0.25f;
        for (int i = 1; i <= dice; i++)
        {
            time = 0.0f;
            var before = Room.transform.position;
            // The next room is found from Room.Index, so each room's Index must match its slot in
            // rooms.
            var after = rooms[(Position + 1) % GamePanel.ROOMS].transform.position;
            while (time < duration)
            {
                tm.position = Vector3.Lerp(before, after, time / duration);
                yield return new WaitForFixedUpdate();
                time += Time.fixedDeltaTime;
            }
            if (!BuildingPanel.Instance.Visible)
                particle.Emit(1);
            
            tm.position = after;
            Room = rooms[(Position + 1) % GamePanel.ROOMS];
            if (Room != null)
                Room.Pass();
        }

        if (onMoved != null)
            onMoved(Room);
    }
    
    private event PlayerHandler onMoved;
    public void AddOnMoved(PlayerHandler callback)
    {
        onMoved += callback;
    }

    public void Change()
    {
        // texPlayer needs one sprite for each player upgrade level, because the level is used
        // directly as the index.
        imgPlayer.sprite = texPlayer[UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER]];
    }
	#endregion

}
