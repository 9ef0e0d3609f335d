/*
 * Drives a physics dice roll from a hold-and-release button. Pressing the button in Idle spends
 * one roll and enters Press, where FixedUpdate swings a power bar and its needle back and forth.
 * Releasing launches the rigidbody with a velocity scaled by that power and enters Roll. Once the
 * body has slept long enough, a raycast finds the face collider, whose name is the rolled number,
 * and the single registered callback receives it. ShowDice and HideDice return the state to Idle
 * and enable or disable the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDice : MonoBehaviour
{
    public delegate void DiceHandler(int dice);

    /// <summary>
    /// Seconds the rigidbody must stay asleep without a break before the result is read.
    /// </summary>
    private const float DiceSleepDelay = 0.1f;

    /// <summary>
    /// Launch velocity is DiceInitialVelocity + DiceAddVelocity * power, so power 0.5 gives (-11,
    /// 15, 10) and power 1 gives (-12, 16, 10).
    /// </summary>
    private static Vector3 DiceInitialVelocity = new Vector3(-10f, 14f, 10f);
    private static Vector3 DiceAddVelocity = new Vector3(-2f, 2f, 0f);

    public static UIDice Instance { get; private set; }

    public enum eDiceState
    {
        Idle = 0,
        Press = 1,
        Roll = 2,
        Result = 3,
    }

    public eDiceState State { get; private set; }

    public Button btnRoll;

    public Transform tmDice;
    public Rigidbody bodyDice;
    public Slider barPower;
    public Renderer renderer;
    public Material[] matDice;

    public Vector3 dicePosition;
    public Vector3 diceVelocity;

    public RectTransform rtmPower;
    /// <summary>
    /// Needs three points: the needle arcs from posPower[0] through posPower[1] to posPower[2] as
    /// the bar goes from 0 to 1.
    /// </summary>
    public Vector2[] posPower;
    /// <summary>
    /// Needs two angles, start and end, blended over the whole bar range.
    /// </summary>
    public float[] anglePower;

    /// <summary>
    /// Holds at most one handler, because SetOnDice replaces it instead of adding to it.
    /// </summary>
    private event DiceHandler onDice;

    protected const float speed = 10f;

    private float sleeping = 0f;


    protected void Awake()
    {
        Instance = this;
        State = eDiceState.Idle;
    }

    protected void Start()
    {
        Player.Instance.AddOnMoved((UIRoom room) => { });

        ChangeDice();
    }

    protected void FixedUpdate()
    {
        float deltaTime = Time.deltaTime;

        if (State == eDiceState.Press)
        {
            // The bar moves 3 units per second, so a full sweep from 0 to 1 takes about a third of
            // a second; direction true makes it fall.
            barPower.value += (direction ? -3f : 3f) * deltaTime;

            Vector2 position = rtmPower.anchoredPosition;

            if (barPower.value < 0.5f)
            {
                // Below half power, x moves from point 0 to point 1 while sin(value*PI) lifts y
                // from point 0's height at 0 to point 1's height at 0.5.
                position.x = Mathf.Lerp(posPower[0].x, posPower[1].x, barPower.value * 2f);
                position.y = Mathf.Lerp(posPower[0].y, posPower[1].y, Mathf.Sin(barPower.value * Mathf.PI));
            }
            else
            {
                // Above half, (0.5 - (value - 0.5)) is 1 - value, so y is at point 1's height at
                // 0.5 and comes down to point 2's height at 1.
                position.x = Mathf.Lerp(posPower[1].x, posPower[2].x, (barPower.value - 0.5f) * 2f);
                position.y = Mathf.Lerp(posPower[2].y, posPower[1].y, Mathf.Sin((0.5f - (barPower.value - 0.5f)) * Mathf.PI));
            }

            rtmPower.anchoredPosition = position;

            Vector3 angle = rtmPower.eulerAngles;
            angle.z = Mathf.Lerp(anglePower[0], anglePower[1], barPower.value);
            rtmPower.eulerAngles = angle;

            // The bar turns around only when its value sits exactly on 0 or 1.
            if (barPower.value == 1f || barPower.value == 0f)
                direction = !direction;
        }
        else if (State == eDiceState.Roll)
        {
            if (bodyDice.IsSleeping())
            {
                // The timer counts only continuous sleep; any wake-up resets it to zero.
                sleeping += Time.deltaTime;

                if (sleeping > DiceSleepDelay)
                {
                    // The state moves to Result before the raycast, so the result is read only
                    // once even if nothing is hit.
                    State = eDiceState.Result;

                    RaycastHit hit;
                    Vector3 from = tmDice.position;
                    // The ray is cast from z = -10 toward the dice, so it hits the face turned
                    // toward that side.
                    from.z = -10f;

                    if (Physics.Raycast(from, tmDice.position - from, out hit, LayerMask.NameToLayer("Dice")) && onDice != null)
                    {
                        int dice = int.Parse(hit.collider.name);

                        // The number is padded to two digits, so a 3 plays voice_dice_03, or
                        // voice_dice_en_03 when the language is not Korean.
                        SoundManager.Instance.Play(string.Format(GoogleDocsLocalization.Instance.IsKorean ? "voice_dice_{0:00}" : "voice_dice_en_{0:00}", dice));

                        if (onDice != null)
                            onDice(dice);
                    }
                }
            }
            else
                sleeping = 0f;
        }
    }

    /// <summary>
    /// True makes the power bar decrease and false makes it increase.
    /// </summary>
    protected bool direction = true;

    public void OnBtnRollPress()
    {
        if (State != eDiceState.Idle)
            return;

        if (UserData.Current.Rolls == 0)
        {
            // With no rolls left, the video interstitial is loaded if it is not ready yet, and the
            // roll is refused.
            if(!AdMob.Instance.InterstitialIsLoaded(AdMob.VIDEO))
                AdMob.Instance.LoadInterstitial(AdMob.VIDEO);
            ShowNotEnoughRolls();
            return;
        }

        UserData.Current.Rolls -= 1;

        State = eDiceState.Press;
        direction = UnityEngine.Random.value > 0.5f;

        // DoRoll counts every roll. Counts 1, 5 and 50 to 90 send both events, exactly 100 sends
        // the Rolls_100over events, and 10 to 45 in steps of 5 send only retention.
        switch (++UserData.Current.DoRoll)
        {
          case 1:      case 5:      case 50:      case 60:      case 70:      case 80:      case 90:
            IgaworksManager.FirstTimeExperience("Rolls_" + UserData.Current.DoRoll, string.Empty);
            IgaworksManager.Retention("Rolls_" + UserData.Current.DoRoll, string.Empty);
                break;
        case 100:
            IgaworksManager.FirstTimeExperience("Rolls_100over", string.Empty);
            IgaworksManager.Retention("Rolls_100over", string.Empty);
            break;
        case 10:
        case 15:
        case 20:
        case 25:
        case 30:
        case 35:
        case 40:
        case 45:
            IgaworksManager.Retention("Rolls_" + UserData.Current.DoRoll, string.Empty);
            break;
        default:      break;
        }



       
    }

    public static void ShowNotEnoughRolls()
    {
        // The wait is RollsInterval - (CurrentTime - RollsTime); an interval of 600, a last refill
        // at 1000 and a current time of 1450 leave 150.
        UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("not_enough_rolls"), GoogleDocsLocalization.Instance.Format("not_enough_rolls_time", TimeManager.ToString(UserData.Current.RollsInterval - TimeManager.CurrentTime + UserData.Current.RollsTime, TimeManager.TimeFormat.MS)), 0);
        ShopPopup.Instance.Show(ShopData.eType.Rolls);
    }

    public void OnBtnRollRelease()
    {
        if (State != eDiceState.Press)
            return;

        tmDice.localPosition = dicePosition;
        // The power value picked at release scales the extra velocity.
        bodyDice.velocity = DiceInitialVelocity + DiceAddVelocity * barPower.value;
        bodyDice.angularVelocity = new Vector3(UnityEngine.Random.Range(-180f, 180f), UnityEngine.Random.Range(-180f, 180f), UnityEngine.Random.Range(-180f, 180f));
        State = eDiceState.Roll;

        SoundManager.Instance.Play("dice_roll_up");
    }

    /// <summary>
    /// Replaces any earlier handler.
    /// </summary>
    public void SetOnDice(DiceHandler callback)
    {
        onDice = callback;
    }

    /// <summary>
    /// Starts a roll with random strength. It skips the Idle check and does not spend a roll, but
    /// still counts toward DoRoll.
    /// </summary>
    public void Roll()
    {
        tmDice.localPosition = dicePosition;
        bodyDice.velocity = DiceInitialVelocity + DiceAddVelocity * UnityEngine.Random.value;
        bodyDice.angularVelocity = new Vector3(UnityEngine.Random.Range(-180f, 180f), UnityEngine.Random.Range(-180f, 180f), UnityEngine.Random.Range(-180f, 180f));

        State = eDiceState.Roll;

        switch (++UserData.Current.DoRoll)
        {
          case 1:      case 5:      case 50:      case 60:      case 70:      case 80:      case 90:
            IgaworksManager.FirstTimeExperience("Rolls_" + UserData.Current.DoRoll, string.Empty);
            IgaworksManager.Retention("Rolls_" + UserData.Current.DoRoll, string.Empty);
                break;
        case 100:
            IgaworksManager.FirstTimeExperience("Rolls_100over", string.Empty);
            IgaworksManager.Retention("Rolls_100over", string.Empty);
            break;
        case 10:
        case 15:
        case 20:
        case 25:
        case 30:
        case 35:
        case 40:
        case 45:
            IgaworksManager.Retention("Rolls_" + UserData.Current.DoRoll, string.Empty);
            break;
        default:      break;       }

    }

    public void ShowDice()
    {
        // 주사위 애니메이션이 나오기 전에 안내문을 먼저 보여주기 위해 여기서 실행
        if (TutorialPopup.Instance.IsTutorial)
            TutorialPopup.Instance.WakeUp();

        State = eDiceState.Idle;

        btnRoll.interactable = true;

        // Puts the dice at the negated launch position, so (1, 2, 3) becomes (-1, -2, -3).
        tmDice.localPosition = dicePosition * -1f;
    }

    public void HideDice()
    {
        State = eDiceState.Idle;

        btnRoll.interactable = false;
    }

    public void ChangeDice()
    {        
        // UpgradeLevel[UPGRADE_DICE] must be a valid index into matDice.
        renderer.material = matDice[UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE]];       
    }
}
