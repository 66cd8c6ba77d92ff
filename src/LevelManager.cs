/*
 * Runs an endless log-chopping loop. While the game state is Playing, each frame moves the log
 * along its own up axis, lengthens it once its front end drops below 30, and spawns pooled
 * hit-point circles ahead of a moving generation marker. Key or gesture input either turns the log
 * and every live circle by 90 degrees, or triggers a cut that trims the log at the cut point,
 * spawns a pooled cut-off piece and scores any circle at the cutter. Good hits fill a rush slider,
 * and a full slider gives fifteen seconds of triple score at a fixed speed. Init must run before
 * play, since it creates the circle list that Update and the turn methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour
{

    public GameObject cutPoint;
    public GameObject log;
    public GameObject logCutPartPrefab;
    public GameObject ScoreGainPrefab;
    /// <summary>
    /// Every animator gets the "Hit" trigger on each cut and is rebound by Init.
    /// </summary>
    public Animator[] CharacterAnimation;
    public GameObject CirclePrefab;
    /// <summary>
    /// Marks the x of the last spawned circle; the next circle is placed ahead of it, and Init puts
    /// it back at the log's front end.
    /// </summary>
    public VirtualCirclePoint VirtualCircleGenerationPoint;
    public ActivityText ActivityText;


    [Header("Default Color")]
    public Gradient DrawPercentage;
    public Color BaseColor;
    public Color SecondaryHitColor;

    [Header("Rush Mode Color")]
    public Gradient RushDrawPercentage;
    public Color RushBaseColor;
    public Color RushSecondaryColor;



    public Slider RushModeSlider;
    public float RushModeSpeed;
    /// <summary>
    /// Difficulty adds 0.5 while CurrentSpeed is at most MaxMoveSpeed, so speed can end 0.5 above
    /// it: 5, 5.5 … 7, then 7.5, then no more.
    /// </summary>
    public float InitalMoveSpeed = 5f;
    public float MaxMoveSpeed = 7f;
    public float TurnSpeed = 80f;
    public float CutDelay = 2f;
    public int DifficultyWaitTimeMultiplyer = 2;
    public float InitialDifficultyWaitTime = 30f;
    /// <summary>
    /// x is the minimum and y the maximum gap between circles; each difficulty step lowers y by 1,
    /// and Init restores it from StartingMinMaxRangeBetweenEachHitPoint.
    /// </summary>
    public Vector2 MinMaxRangeBetweenEachHitPoint = new Vector2(2, 10);
    /// <summary>
    /// Rush slider maximum for the first fill; after each rush it rises by 100 while below 600, so
    /// 200 becomes 300, 400, 500, then stays at 600.
    /// </summary>
    public int StartingRushModeMaxValue = 200;
    public int RushModeIncrementValue = 10;
    private float DifficultyTimer;

    [HideInInspector]
    public Gradient ColoredGradient;
    [HideInInspector]
    public Gradient RushColoredGradient;
    /// <summary>
    /// Holds every delayed cut started since the last Init, so Init can stop cuts still pending
    /// from the previous run.
    /// </summary>
    private List<Coroutine> CutStore = new List<Coroutine>();
    private Vector3 LogStartingPos;
    private Quaternion LogStartingRot;
    private Vector3 LogStartingScale;

    [HideInInspector]
    public List<Circle> HitPointCirlesInGame;

    [HideInInspector]
    public bool isRush;
    private float RushModeCurrentValue;

    [HideInInspector]
    public float CurrentSpeed = 5f;
    /// <summary>
    /// Target rotation of the last turn, so that a turn pressed during another turn's animation
    /// builds on the target and not on the rotation reached mid-turn.
    /// </summary>
    private Quaternion currentRotation;
    private Coroutine TurnStore;
    private Coroutine DisableRushModeInTimeStore;


    /// <summary>
    /// With InitialDifficultyWaitTime 30 and addAmount starting at 5, the waits between difficulty
    /// steps go 30, 35, 45, 60.
    /// </summary>
    private float CurrentDifficultyWaitTime = 30;
    private int addAmount = 5;

    [Header("Audio")]
    public AudioClip ChopSound;
    public AudioClip HitSound, WrongHitSound, TurnSound, RushModeActivateSound;


    private void Awake()
    {
        // Gradients are built in Awake so they exist before any Start or Init runs.
        ColoredGradient = GenColorGradient(DrawPercentage, BaseColor, SecondaryHitColor);
        RushColoredGradient = GenColorGradient(RushDrawPercentage, RushBaseColor, RushSecondaryColor);
    }



    private void Start()
    {
        TurnOnMobileControls();




        // Pools are keyed by prefab name; Init, Cut, SpawnHitPoint and UpdateStatsOfHit all look
        // them up by the same names.
        Pooler.instance.CreatePool(logCutPartPrefab.name, logCutPartPrefab, 100);
        Pooler.instance.CreatePool(CirclePrefab.name, CirclePrefab, 100);
        Pooler.instance.CreatePool(ScoreGainPrefab.name, ScoreGainPrefab, 100);

        // The log's starting transform is captured once, before any move, extend or cut, so each
        // Init can restore it.
        LogStartingPos = log.transform.position;
        LogStartingRot = log.transform.rotation;
        LogStartingScale = log.transform.localScale;
        StartingMinMaxRangeBetweenEachHitPoint = MinMaxRangeBetweenEachHitPoint;


    }
    private Vector2 StartingMinMaxRangeBetweenEachHitPoint;

    /// <summary>
    /// Copies the colour keys, making each black key BC and every other key SecondaryColor, and
    /// returns a Fixed-mode gradient so the colours change in hard steps with no blending.
    /// </summary>
    private Gradient GenColorGradient(Gradient AnyDrawPercentage, Color BC, Color SecondaryColor)
    {

        GradientColorKey[] keys = AnyDrawPercentage.colorKeys;

        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i].color == Color.black)
            {
                keys[i].color = BC;
            }
            else
            {
                keys[i].color = SecondaryColor;
            }
        }

        Gradient gradient = new Gradient()
        {
            mode = GradientMode.Fixed,
            colorKeys = keys
        };


        return gradient;

    }



    public void Init()
    {


        CurrentSpeed = InitalMoveSpeed;
        DifficultyTimer = 0f;
        CurrentDifficultyWaitTime = InitialDifficultyWaitTime;
        isRush = false;
        // The rush threshold and the slider maximum are reset together; the slider starts empty.
        RushModeSlider.maxValue = RushModeCurrentValue = StartingRushModeMaxValue;
        RushModeSlider.value = 0f;
        // Stops a rush still running from the last run so that it can't end partway through the
        // new run and reset the speed.
        if (DisableRushModeInTimeStore != null)
        {
            StopCoroutine(DisableRushModeInTimeStore);
        }


        Pooler.instance.DisableAllOfType(logCutPartPrefab.name);
        Pooler.instance.DisableAllOfType(CirclePrefab.name);
        Pooler.instance.DisableAllOfType(ScoreGainPrefab.name);

        for (int i = 0; i < CharacterAnimation.Length; i++)
        {
            CharacterAnimation[i].Rebind();
        }


        // Pending delayed cuts are stopped so that none of them lands on the freshly reset log.
        CutStore.ForEach((CutCoroutine) => { StopCoroutine(CutCoroutine); });
        CutStore.Clear();

        HitPointCirlesInGame = new List<Circle>();
        log.transform.position = LogStartingPos;
        log.transform.localScale = LogStartingScale;
        log.transform.rotation = LogStartingRot;
        // Turns start from the restored rotation, not from the last target.
        currentRotation = log.transform.rotation;

        // Places the marker at the log's front end (x plus half-length), so the first circle
        // appears once the gap grows past the minimum plus 3.
        VirtualCircleGenerationPoint.transform.position = new Vector3(log.transform.localPosition.x + log.transform.localScale.y, log.transform.localPosition.y, log.transform.localPosition.z);
        MinMaxRangeBetweenEachHitPoint = StartingMinMaxRangeBetweenEachHitPoint;

        VirtualCircleGenerationPoint.Init();
    }
    void Update()
    {
        if (GameManager.instance.currentGameState == GameManager.GameStates.Playing)
        {


            UpdateLog();

            CheckPCControls();
            UpdateDifficulty();

            if (isRush)
            {
                // Drains one unit per second, so the 15 set by ActivateRushMode empties over the
                // fifteen-second rush.
                RushModeSlider.value -= Time.deltaTime;
            }
        }

    }

    private void UpdateDifficulty()
    {
        // Difficulty is frozen during rush, where CurrentSpeed holds RushModeSpeed.
        if (CurrentSpeed <= MaxMoveSpeed && !isRush)
        {
            DifficultyTimer += Time.deltaTime;

            if (DifficultyTimer >= CurrentDifficultyWaitTime)
            {
                UpdateSpeed(CurrentSpeed + 0.5f);
                GameManager.instance.UpdateSliderReduceSpeed(1f);
                MinMaxRangeBetweenEachHitPoint.y -= 1;
                CurrentDifficultyWaitTime += addAmount;
                addAmount += 5;

                Debug.Log("Increase difficulty:" + CurrentDifficultyWaitTime);
                DifficultyTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Pushes the speed to every live circle and to the marker so they keep moving with the log.
    /// </summary>
    private void UpdateSpeed(float speed)
    {
        CurrentSpeed = speed;
        HitPointCirlesInGame.ForEach((HP) => { HP.UpdateSpeed(speed); });
        VirtualCircleGenerationPoint.UpdateSpeed(speed);
    }

    /// <summary>
    /// Moving comes first so that Extend and GenerateHitPoints both work on this frame's front end.
    /// </summary>
    private void UpdateLog()
    {
        MoveLog();
        if (log.transform.localPosition.x + log.transform.localScale.y < 30)
        {
            Extend();
        }

        GenerateHitPoints();
    }

    private void CheckPCControls()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            CheckCut();
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            TurnLeft();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            TurnRight();
        }
    }


    private void TurnOnMobileControls()
    {
        // Registered once in Start, so each handler checks the game state itself.
        SimpleGesture.OnTap(OnTap);
        SimpleGesture.On4AxisFlickSwipeLeft(OnSwipeLeft);
        SimpleGesture.On4AxisFlickSwipeRight(OnSwipeRight);
    }

    private void OnTap()
    {
        if (GameManager.instance.currentGameState == GameManager.GameStates.Playing)
        {
            CheckCut();
        }
    }

    private void OnSwipeLeft()
    {
        if (GameManager.instance.currentGameState == GameManager.GameStates.Playing)
        {
            TurnLeft();
        }
    }

    private void OnSwipeRight()
    {
        if (GameManager.instance.currentGameState == GameManager.GameStates.Playing)
        {
            TurnRight();
        }
    }


    public void TurnLeft()
    {
        // Circles turn first, then the log's rotation starts.
        HitPointCirlesInGame.ForEach((HP) => { HP.TurnLeft(); });
        Turn(-1);
    }

    public void TurnRight()
    {
        HitPointCirlesInGame.ForEach((HP) => { HP.TurnRight(); });
        Turn(1);
    }

    private void Turn(int dir)
    {
        float pitch = UnityEngine.Random.Range(1.5f, 3f);
        SoundManager.Instance.PlaySFX(TurnSound, pitch, 1f);
        if (TurnStore != null)
        {
            StopCoroutine(TurnStore);

        }
        // Builds on the stored target, so two quick left turns end at exactly -180 degrees about
        // y.
        Quaternion NewRotation = currentRotation;
        NewRotation *= Quaternion.Euler(0, dir * 90f, 0);
        // The previous rotation coroutine was stopped above, so only one rotation drives the log
        // at a time.
        TurnStore = StartCoroutine(GameManager.instance.LevelManager.RotateToDir(log.transform, log.transform.rotation, NewRotation));
        currentRotation = NewRotation;
    }

    /// <summary>
    /// Slerps from the rotation at call time with t times TurnSpeed; at 80 the blend reaches 1
    /// after about 0.0125 s, so a turn lasts a frame or two before the final snap sets EndPoint
    /// exactly.
    /// </summary>
    public IEnumerator RotateToDir(Transform trans, Quaternion StartPoint, Quaternion EndPoint)
    {
        float Angle = Quaternion.Angle(trans.rotation, EndPoint);
        float t = 0;
        while (Angle > 0.1f)
        {

            t += Time.deltaTime;
            trans.rotation = Quaternion.Slerp(StartPoint, EndPoint, t * TurnSpeed);

            Angle = Quaternion.Angle(trans.rotation, EndPoint);
            yield return new WaitForEndOfFrame();

        }

        trans.rotation = EndPoint;

    }
    /// <summary>
    /// The front end is localPosition.x plus localScale.y, so localScale.y acts as the log's
    /// half-length along x.
    /// </summary>
    private void GenerateHitPoints()
    {

        float logXPos = log.transform.localPosition.x + log.transform.localScale.y;
        if (Vector2.Distance(new Vector2(logXPos, 0), new Vector2(VirtualCircleGenerationPoint.transform.position.x, 0)) > MinMaxRangeBetweenEachHitPoint.x + 3)
        {
            float NewXPos = 0;
            // Example with range (2, 10) and the marker at 20: a front end at 35 is past 30, so
            // the circle goes at 20 plus 2 to 10; a front end at 27 gives 20 plus 2 to 7, which
            // keeps the circle behind the front end.
            if ((logXPos) > (VirtualCircleGenerationPoint.transform.position.x + MinMaxRangeBetweenEachHitPoint.y))
            {
                NewXPos = VirtualCircleGenerationPoint.transform.position.x + UnityEngine.Random.Range(MinMaxRangeBetweenEachHitPoint.x, MinMaxRangeBetweenEachHitPoint.y);
            }
            else
            {
                NewXPos = VirtualCircleGenerationPoint.transform.position.x + UnityEngine.Random.Range(MinMaxRangeBetweenEachHitPoint.x, Mathf.Abs(logXPos - VirtualCircleGenerationPoint.transform.position.x));
            }
            Vector3 newPos = new Vector3(NewXPos, log.transform.position.y, log.transform.position.z);
            SpawnHitPoint(newPos);
            // The marker jumps to the new circle, and the gap is measured from there for the next
            // one.
            VirtualCircleGenerationPoint.transform.position = newPos;
        }
    }
    private void SpawnHitPoint(Vector3 Pos)
    {
        GameObject newHitPoint = Pooler.instance.GetPoolItem(CirclePrefab.name, Pos, Quaternion.Euler(0, 90, 0), true);
        HitPointCirlesInGame.Add(newHitPoint.GetComponent<Circle>());
    }

    private void MoveLog()
    {
        log.transform.Translate(Vector3.up * CurrentSpeed * Time.deltaTime);
    }


    /// <summary>
    /// Grows the half-length by 10 and shifts the centre by the same amount, so the back end stays
    /// put and the front end moves out by 20: at x 10 with half-length 15 (from -5 to 25), it
    /// becomes x 20 with half-length 25 (from -5 to 45).
    /// </summary>
    private void Extend()
    {
        float LogStartPoint = log.transform.localPosition.x - log.transform.localScale.y;
        Vector3 LogScale = log.transform.localScale;
        LogScale.y += 10;
        log.transform.localScale = LogScale;
        float NewLogStopPoint = log.transform.localPosition.x - log.transform.localScale.y;
        float dis = LogStartPoint - NewLogStopPoint;
        Vector3 LogPos = log.transform.localPosition;
        LogPos.x += dis;
        log.transform.localPosition = LogPos;
    }
    private void CheckCut()
    {
        // Animations start at once; the log is only cut after CutDelay.
        for (int i = 0; i < CharacterAnimation.Length; i++)
        {
            CharacterAnimation[i].SetTrigger("Hit");
        }
        if (CutDelay > 0)
        {
            CutStore.Add(StartCoroutine(CutWithDelay()));
        }
        else
        {
            Cut();
        }
    }

    private IEnumerator CutWithDelay()
    {
        yield return new WaitForSeconds(CutDelay);

        Cut();
    }

    /// <summary>
    /// Keeps the part from the cut point to the front end as the log and spawns the rest as a
    /// pooled piece. With the log at x 0 and half-length 10 (from -10 to 10) and the cut at 4, the
    /// log spans 4 to 10 and the piece spans -10 to 4.
    /// </summary>
    private void Cut()
    {
        float logStartPoint = log.transform.localPosition.x + log.transform.localScale.y;
        float logStopPoint = log.transform.localPosition.x - log.transform.localScale.y;
        if (cutPoint.transform.localPosition.x < logStartPoint)
        {
            float dis = logStartPoint - cutPoint.transform.localPosition.x;
            float posX = (logStartPoint + cutPoint.transform.localPosition.x) / 2;

            Vector3 logScale = log.transform.localScale;
            Vector3 logpos = log.transform.position;
            logScale.y = dis / 2f;
            log.transform.localScale = logScale;
            logpos.x = posX;
            log.transform.position = logpos;


            // Runs after trimming, so circles are tested against the cutter once the log has its
            // new ends.
            CheckIfHitCutPoint();


            float newdis = cutPoint.transform.localPosition.x - logStopPoint;

            GameObject cutLog = Pooler.instance.GetPoolItem(logCutPartPrefab.name, Vector3.zero, Quaternion.identity, false);
            cutLog.transform.rotation = Quaternion.Euler(new Vector3(cutLog.transform.rotation.x, cutLog.transform.rotation.y, 90));
            Vector3 ToSetCutLogScale = cutLog.transform.localScale;
            ToSetCutLogScale.y = newdis / 2f;
            cutLog.transform.localScale = ToSetCutLogScale;

            float newPosX = (cutPoint.transform.localPosition.x + logStopPoint) / 2;
            cutLog.transform.position = new Vector3(newPosX, log.transform.position.y, log.transform.position.z);
            cutLog.GetComponent<LogCutPart>().Init();

        }
    }


    private void CheckIfHitCutPoint()
    {

        Circle[] AllCirclesArray = HitPointCirlesInGame.ToArray();
        // A circle counts when its x is within 0.3 of the cutter; when several match, only the
        // first in list order is scored.
        Circle[] DifferenceArray = Array.FindAll(AllCirclesArray, item => Mathf.Abs(item.transform.position.x - Cutter.instance.gameObject.transform.position.x) <= 0.3f);


        if (DifferenceArray.Length > 0)
        {
            UpdateStatsOfHit(DifferenceArray[0]);
        }
        else
        {
            SoundManager.Instance.PlaySFX(ChopSound, UnityEngine.Random.Range(1f, 3f), 1f);
        }
    }

    private void UpdateStatsOfHit(Circle HitPoint)
    {

        // Ignores circles under a LogCutPart and circles already hit; either case just plays the
        // chop sound.
        if (!HitPoint.GetComponentInParent<LogCutPart>() && !HitPoint.hit)
        {
            HitPointCirlesInGame.Remove(HitPoint);
            HitPoint.hit = true;
            // The z angle is rounded first, so 0.4 counts as 0 and a good hit, while 90 is a wrong
            // hit outside rush.
            float Rotation = Mathf.RoundToInt(HitPoint.transform.eulerAngles.z);

            //Good Hit
            if (isRush || Rotation == 0)
            {

                GameObject ScoreGainPrefabObject = Pooler.instance.GetPoolItem(ScoreGainPrefab.name, HitPoint.transform.position, Quaternion.identity, false);
                ScoreGainedController scoreGainedController = ScoreGainPrefabObject.GetComponent<ScoreGainedController>();
                SoundManager.Instance.PlaySFX(HitSound, UnityEngine.Random.Range(1f, 2.4f), 1f);
                // Rush gives triple score and a larger background fill but no rush progress; a
                // normal good hit gives base score and feeds the rush slider.
                if (isRush)
                {
                    scoreGainedController.Init((HitPoint.ScoreToGive * 3).ToString(), 1);
                    GameManager.instance.UpdateScore(HitPoint.ScoreToGive * 3);
                    GameManager.instance.FillBackgroundSlider(10f);
                }
                else if (Rotation == 0)
                {
                    scoreGainedController.Init((HitPoint.ScoreToGive).ToString(), 1);
                    GameManager.instance.UpdateScore(HitPoint.ScoreToGive);
                    GameManager.instance.FillBackgroundSlider(5f);
                    UpdateRush();
                }

            }
            else //Wrong Hit.
            {
                SoundManager.Instance.PlaySFX(WrongHitSound, 1f, 1f);
                GameManager.instance.ReduceLive();
            }
            // Every scored or wrong circle is returned to the pool; it was already removed from
            // the live list.
            Pooler.instance.DisablePoolItem(HitPoint.gameObject);
        }
        else
        {
            SoundManager.Instance.PlaySFX(ChopSound, UnityEngine.Random.Range(1f, 3f), 1f);
        }

    }
    private void UpdateRush()
    {
        // With a maximum of 200 and an increment of 10, the twentieth good hit fills the slider
        // and starts rush.
        RushModeSlider.value += RushModeIncrementValue;
        if (RushModeSlider.value >= RushModeSlider.maxValue)
        {
            ActivateRushMode();
        }
    }


    public void ActivateRushMode()
    {
        isRush = true;
        HitPointCirlesInGame.ForEach((HP) => { HP.UpdateRushCircle(isRush, RushColoredGradient); });
        // The speed before rush is saved so the timed coroutine can restore it afterwards.
        float SpeedBeforeRush = CurrentSpeed;
        UpdateSpeed(RushModeSpeed);
        // Slider value and maximum are both set to 15 so that Update's per-second drain shows the
        // rush time left.
        RushModeSlider.value = 15;
        RushModeSlider.maxValue = 15;
        DisableRushModeInTimeStore = StartCoroutine(DisableRushModeInTime(SpeedBeforeRush));
        ActivityText.Show("Rush Mode!", false);
        SoundManager.Instance.PlaySFX(RushModeActivateSound, 1f, 1f);
    }

    /// <summary>
    /// After fifteen seconds it ends rush, restores the saved speed, raises the next threshold and
    /// recolours the live circles with the normal gradient.
    /// </summary>
    private IEnumerator DisableRushModeInTime(float SpeedBeforeRush)
    {
        yield return new WaitForSeconds(15f);
        isRush = false;
        UpdateSpeed(SpeedBeforeRush);
        RushModeSlider.value = 0;
        if (RushModeCurrentValue < 600)
        {
            RushModeCurrentValue += 100;
        }
        RushModeSlider.maxValue = RushModeCurrentValue;

        HitPointCirlesInGame.ForEach((HP) => { HP.UpdateRushCircle(isRush, ColoredGradient); });
    }

}
