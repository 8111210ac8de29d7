/*
 * Runs a daily-bonus reveal scene in Unity, driven by a phase enum that Update advances each
 * frame. The player opens the machine top, then picks one of six pods. The prize chosen from
 * Constants.DAILY_INFO is always placed at pod point 0, and the other five prizes are shuffled
 * over the remaining points. A later click grants the reward through SendBonus and opens the other
 * pods. After a 1.5 second delay, a coroutine hides the steam effects and raises the static
 * onLeaveScene event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALNETRO;

public class dailyBonusControl : MonoBehaviour
{
    /// <summary>
    /// Raised once by LeaveScene when the scene finishes; subscribers are held statically, so they
    /// outlive this component.
    /// </summary>
    public delegate void OnLeaveScene();
    public static event OnLeaveScene onLeaveScene;

    /// <summary>
    /// Phases run in declaration order; Update checks them with separate if blocks, so a phase
    /// changed early in a frame can also run its later block in that same frame.
    /// </summary>
    private enum bonusPhase
    {
        Start, //Initialized
        Select, //The player selects a pod
        Rewarding,
        ShowReward,
        OpenOthers,
        ShowOthers,
        EndScene,
    }

    /// <summary>
    /// Values 0 to 5 also serve as indexes into the prizes array and as entries of pointToPrize;
    /// Randomized (6) matches no index and means every prize is placed at random.
    /// </summary>
    public enum prizeType
    {
        Booster2X,
        Booster3X,
        Booster4X,
        Tickets50,
        Tickets100,
        Tickets1000,
        Randomized
    }

    /// <summary>
    /// Maps the nullable DAILY_INFO to a prize model; when it is null, or its amount matches no
    /// case, prizeToGive keeps its current value (Randomized by default).
    /// </summary>
    private void SetPrizeToGive()
    {
        var info = Constants.DAILY_INFO;
        if(info != null)
        {
            var di = Constants.DAILY_INFO.GetValueOrDefault();
            switch (di.type)
            {
                case LanlaTix.DailyInfo.TYPE.CREDIT: //Credit
                    switch(di.amount)
                    {
                        case 50: prizeToGive = prizeType.Tickets50; break;
                        case 100: prizeToGive = prizeType.Tickets100; break;
                        case 1000: prizeToGive = prizeType.Tickets1000; break;
                    }
                    break;

                // Any type other than CREDIT is treated as a booster here.
                default: //Booster
                    switch(di.amount)
                    {
                        case 2: prizeToGive = prizeType.Booster2X; break;
                        case 3: prizeToGive = prizeType.Booster3X; break;
                        case 4: prizeToGive = prizeType.Booster4X; break;
                    }
                    break;
            }
           
        }
    }

    /// <summary>
    /// Public, so the inspector may set it, but Start overwrites it whenever DAILY_INFO maps to a
    /// prize.
    /// </summary>
    public prizeType prizeToGive = prizeType.Randomized;

    /// <summary>
    /// Grants the reward on the player's click in ShowReward; it first clears the info panel's
    /// "Open" animator flag, and grants nothing when DAILY_INFO is null.
    /// </summary>
    void SendBonus()
    {
        dailyBonusInfo.animator.SetBool("Open", false);

        var info = Constants.DAILY_INFO;
        if (info != null)
        {
            var di = Constants.DAILY_INFO.GetValueOrDefault();
            switch (di.type)
            {
                // Unlike SetPrizeToGive, every type except BOOSTER falls into the credit branch
                // here.
                default: //Credit
                    switch (di.amount)
                    {
                        case 50:
                            // The granted credit is a fixed factor times multiplier: amount 100
                            // with multiplier 3 adds 2 * 3 = 6; amounts other than 50, 100 or 1000
                            // add nothing.
                            ScoreManager.Instance.AddCredit("DailyDeal", "user_daily_deal", 1 * di.multiplier, 0);
                            break;
                        case 100:
                            ScoreManager.Instance.AddCredit("DailyDeal", "user_daily_deal", 2 * di.multiplier, 0);
                            break;
                        case 1000:
                            ScoreManager.Instance.AddCredit("DailyDeal", "user_daily_deal", 20 * di.multiplier, 0);
                            break;
                    }
                    break;

                // Amount picks the booster family (2 SUPER, 3 MEGA, 4 EPIC) and multiplier 1 to 7
                // picks the variant, e.g. amount 3 with multiplier 2 activates MEGA2X; values
                // outside these ranges activate nothing.
                case LanlaTix.DailyInfo.TYPE.BOOSTER: //Booster
                    switch (di.amount)
                    {
                        case 2:
                            switch (di.multiplier)
                            {
                                case 1: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.SUPER); break;
                                case 2: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.SUPER2X); break;
                                case 3: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.SUPER3X); break;
                                case 4: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.SUPER4X); break;
                                case 5: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.SUPER5X); break;
                                case 6: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.SUPER6X); break;
                                case 7: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.SUPER7X); break;
                            }
                            break;
                        case 3:
                            switch (di.multiplier)
                            {
                                case 1: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA); break;
                                case 2: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA2X); break;
                                case 3: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA3X); break;
                                case 4: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA4X); break;
                                case 5: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA5X); break;
                                case 6: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA6X); break;
                                case 7: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA7X); break;
                            }
                            break;
                        case 4:
                            switch (di.multiplier)
                            {
                                case 1: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.EPIC); break;
                                case 2: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.EPIC2X); break;
                                case 3: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.EPIC3X); break;
                                case 4: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.EPIC4X); break;
                                case 5: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.EPIC5X); break;
                                case 6: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.EPIC6X); break;
                                case 7: NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.EPIC7X); break;
                            }
                            break;
                    }
                    break;
            }
            
        }
    }

    private bonusPhase currentPhase;
    /// <summary>
    /// All six-slot arrays are indexed by pod or point number 0 to 5, except prizes, which is
    /// indexed by prizeType value.
    /// </summary>
    private GameObject[] rewardPods = new GameObject[6];
    private GameObject[] lightBeams = new GameObject[6];
    private Transform[] prizes = new Transform[6];//prizes pots
    private Transform[] prizePoints = new Transform[6];//prizes points
    /// <summary>
    /// Maps a point index to the prize index standing there; -1 marks a free point while
    /// PlacePrizes runs.
    /// </summary>
    private int[] pointToPrize = new int[6];//choose points
    public GameObject background;
    private UnityEngine.Camera mainCam;
    private GameObject machineTop;
    private Transform prizeShow;

    /// <summary>
    /// Seconds until the next random light beam toggle.
    /// </summary>
    private float lightCD = 0;
    /// <summary>
    /// Index of the pod the player clicked; -1 until one is picked.
    /// </summary>
    private int selectedIndex = -1;
    /// <summary>
    /// Degrees the lid has turned in the current opening; reset before the other pods open.
    /// </summary>
    private float openingRotation = 0f;

    /// <summary>
    /// True while a pod animation is playing after a click on pods 2 to 6; Update places the prizes
    /// once it stops.
    /// </summary>
    private bool isRotate;

    private Animation ani;
    private DailyBonusInfo dailyBonusInfo;

    private Animator glowRays;

    //New steam
    List<GameObject> steams;

    /// <summary>
    /// Caches components before Start. Steam objects are gathered by name from the ParticleSystems
    /// found in the scene so that LeaveScene can hide them.
    /// </summary>
    void Awake()
    {
        ani = GetComponent<Animation>();
        dailyBonusInfo = FindObjectOfType<DailyBonusInfo>();
        glowRays = GameObject.Find("unofficial_winner_burst_of_rays").GetComponent<Animator>();

        //NEW Find Steams
        ParticleSystem[] particleSystems = FindObjectsOfType<ParticleSystem>();
        steams = new List<GameObject>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            if (particleSystems[i].gameObject.name == "Daily_Bonus_Steam")
                steams.Add(particleSystems[i].gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        AudioManager.PlayLoop("Audio/SFX/DailyBonus/DB 1 Steam LOOP", SoundType.SFX);

        // All scene objects are looked up by fixed names; a missing one makes the following
        // GetComponent or transform access throw.
        mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
        machineTop = GameObject.Find("Daily_Bonus_Machine_Top");
        prizeShow = GameObject.Find("PrizeAwardedPos").transform;
        for (int n = 0; n < 6; n = n + 1)
        {
            rewardPods[n] = GameObject.Find("Pod_" + (n + 1) + "_Base");
            lightBeams[n] = GameObject.Find("Light_Beam_0" + (n + 1));
            // Beams start hidden and are then toggled at random by Update.
            lightBeams[n].SetActive(false);
            prizePoints[n] = GameObject.Find("Point_Pod_" + (n + 1)).transform;
        }
        // Order must match prizeType, because prizes[(int)prize] is used to find the model for a
        // prize value.
        prizes[0] = GameObject.Find("Booster_2X").transform;
        prizes[1] = GameObject.Find("Booster_3X").transform;
        prizes[2] = GameObject.Find("Booster_4X").transform;
        prizes[3] = GameObject.Find("Ticket_250").transform;
        prizes[4] = GameObject.Find("Ticket_500").transform;
        prizes[5] = GameObject.Find("Ticket_1000").transform;

        // Lets the ShowOthers phase start the leave coroutine exactly once.
        _isEnd = false;
        SetPrizeToGive();
    }

    private bool _isEnd;

    /// <summary>
    /// Fills pointToPrize so that every point gets a distinct prize. A fixed prize is pinned to
    /// selection first; then each other prize takes a random point, probing forward to the next
    /// free one. Example: the roll is 4, but points 4 and 5 are taken, so it lands on 0. Six prizes
    /// fill six points, so the probe always finds a free point.
    /// </summary>
    void PlacePrizes(int selection, prizeType prize)
    {
        for (int n = 0; n < 6; n = n + 1)
        {
            pointToPrize[n] = -1;
        }

        // With Randomized, nothing is pinned and the loop below places all six prizes.
        if (prize != prizeType.Randomized)
        {
            pointToPrize[selection] = (int)prize;
            prizes[(int)prize].position = prizePoints[selection].position;
            // Models are hidden after placement; callers show only the revealed ones.
            prizes[(int)prize].gameObject.SetActive(false);
        }

        for (int n = 0; n < 6; n = n + 1)
        {
            if (prize == prizeType.Randomized || (int)prize != n)
            {
                // Random.Range with ints excludes the upper bound, giving 0 to 5.
                int newPrize = Random.Range(0, 6);
                while (pointToPrize[newPrize] != -1)
                {
                    newPrize = (newPrize + 1) % 6;
                }
                pointToPrize[newPrize] = n;
                prizes[n].position = prizePoints[newPrize].position;
                prizes[n].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides and forgets the steam objects, then notifies any subscribers that the scene is over.
    /// </summary>
    void LeaveScene()
    {
        if (steams != null)
        {
            for (int i = 0; i < steams.Count; i++)
            {
                steams[i].SetActive(false);
            }
        }
        steams.Clear();

        if (onLeaveScene != null)
            onLeaveScene();
    }

    // Update is called once per frame
    void Update()
    {
        // Once the leave coroutine has set EndScene, input and animation stop.
        if (currentPhase == bonusPhase.EndScene)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            Ray checkMouse = mainCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(checkMouse, out hit))
            {
                // The first click must hit the machine top; its collider is disabled afterwards so
                // it cannot trigger again.
                if (currentPhase == bonusPhase.Start && hit.collider.gameObject == machineTop)
                {
                    ani.Play("Take 001");
                    machineTop.GetComponent<Collider>().enabled = false;
                    currentPhase = bonusPhase.Select;

                    //Audio
                    if (AudioManager.IsPlaying("DB 1 Steam LOOP"))
                    {
                        AudioManager.StopSound("DB 1 Steam LOOP");
                    }
                    AudioManager.Play("Audio/SFX/DailyBonus/DB 2 Click Open Pod");
                }
                else
                {
                    // Pods are clickable only after the opening animation ends and while no pod
                    // animation is running.
                    if (currentPhase == bonusPhase.Select && (isRotate == false) && !ani.isPlaying)
                    {
                        for (int n = 0; n < rewardPods.Length; n = n + 1)
                            if (hit.collider.gameObject == rewardPods[n])
                            {
                                // Pods 2 to 6 first play their own animation; prize placement
                                // waits until Update sees it finish.
                                if (n > 0)
                                {
                                    ani.Play("Pod_" + (n + 1));
                                    isRotate = true;
                                    selectedIndex = n;
                                    //Audio
                                    AudioManager.Play("Audio/SFX/DailyBonus/DB 3 Turn Eggs");
                                    return;
                                }
                                else
                                {
                                    // Pod 1 needs no animation, so the prizes are placed and the
                                    // lid starts opening at once.
                                    selectedIndex = n;
                                    PlacePrizes(selectedIndex, prizeToGive);
                                    prizes[pointToPrize[n]].gameObject.SetActive(true);
                                    currentPhase = bonusPhase.Rewarding;
                                }
                            }
                    }
                }
            }

            // Checked on any click, hit or not. The Rewarding to ShowReward change happens further
            // down the frame, so this needs a later click.
            if (currentPhase == bonusPhase.ShowReward)
            {
                ForegroundManager.Instance.PlayTouchEffectForwardSound();
                openingRotation = 0f;
                // Point 0 already shows the won prize; this reveals the prizes at points 1 to 5.
                for (int n = 0; n < 6; n = n + 1)
                    if (n != 0)
                        prizes[pointToPrize[n]].gameObject.SetActive(true);

                SendBonus();

                glowRays.Play("CloseGlow");

                //Audio
                AudioManager.Play("Audio/SFX/DailyBonus/DB 5 Reveal Unplayed Eggs");

                currentPhase = bonusPhase.OpenOthers;
            }
        }

        // Idle light show: every 0.25 s, one random beam flips on or off.
        if ((currentPhase != bonusPhase.Start) && !GetComponent<Animation>().isPlaying)
        {
            lightCD = lightCD - Time.deltaTime;
            if (lightCD <= 0)
            {
                int selectLight = Random.Range(0, lightBeams.Length);
                lightBeams[selectLight].SetActive(!lightBeams[selectLight].activeSelf);
                lightCD = 0.25f;
            }
        }

        if (currentPhase == bonusPhase.Rewarding)
        {
            // The lid opens at 150 degrees per second, so passing 135 degrees takes about 0.9 s.
            float rotSpeed = 150.0f * Time.deltaTime;
            openingRotation = openingRotation + rotSpeed;
            rewardPods[selectedIndex].transform.GetChild(0).Rotate(Vector3.right * -rotSpeed);
            if (openingRotation > 135)
            {
                //Audio
                AudioManager.Play("Audio/SFX/DailyBonus/DB 4 Open Egg");

                currentPhase = bonusPhase.ShowReward;
                dailyBonusInfo.animator.SetBool("Open", true);
                glowRays.Play("ExpandGlow");
            }
        }

        if (currentPhase == bonusPhase.ShowReward)
        {
            // Eases 10% of the remaining distance each frame toward the display spot while
            // spinning 1 degree per frame.
            prizes[pointToPrize[0]].position = Vector3.Lerp(prizes[pointToPrize[0]].position, prizeShow.position, 0.1f);
            prizes[pointToPrize[0]].Rotate(Vector3.up);
        }
        if (currentPhase == bonusPhase.OpenOthers)
        {
            // Slides the won prize along its own right axis at 5 units per second until its x
            // reaches 3.
            if (prizes[pointToPrize[0]].position.x < 3) prizes[pointToPrize[0]].Translate(Vector3.right * 5.0f * Time.deltaTime);

            float rotSpeed = 150.0f * Time.deltaTime;
            openingRotation = openingRotation + rotSpeed;
            // Opens every lid except the selected pod's, reusing the reset openingRotation
            // counter.
            for (int n = 0; n < 6; n = n + 1)
                if (n != selectedIndex)
                    rewardPods[n].transform.GetChild(0).Rotate(Vector3.right * -rotSpeed);
            if (openingRotation > 135)
            {
                currentPhase = bonusPhase.ShowOthers;
            }
        }

        if (currentPhase == bonusPhase.ShowOthers)
        {
            for (int n = 0; n < 6; n = n + 1)
                if (n != 0)
                {
                    // Each revealed prize rises toward 1.5 units above its point.
                    prizes[pointToPrize[n]].position = Vector3.Lerp(prizes[pointToPrize[n]].position, prizePoints[n].position + Vector3.up * 1.5f, 0.1f);
                    // Scale grows with height: 0.75 at the point, 0.75 + 1.5 / 3 = 1.25 at the
                    // target.
                    float scale = (prizes[pointToPrize[n]].position.y - prizePoints[n].position.y) / 3;
                    scale = scale + .75f;
                    prizes[pointToPrize[n]].localScale = new Vector3(scale, scale, scale);
                    prizes[pointToPrize[n]].Rotate(Vector3.up);
                }

            if(!_isEnd)
            {
                _isEnd = true;
                StartCoroutine(WaitForLeave( ));
            }
        }

        // Runs once the pod animation started by a click on pods 2 to 6 has finished; the won
        // prize is then pinned to point 0, as with pod 1.
        if (isRotate && !ani.isPlaying)
        {
            isRotate = false;
            PlacePrizes(0, prizeToGive);
            prizes[pointToPrize[0]].gameObject.SetActive(true);
            currentPhase = bonusPhase.Rewarding;
        }
    }

    /// <summary>
    /// Gives the revealed prizes 1.5 s on screen before EndScene stops Update and the scene is
    /// left.
    /// </summary>
    private IEnumerator WaitForLeave( )
    {
        yield return new WaitForSeconds(1.5f);
        currentPhase = bonusPhase.EndScene;
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        LeaveScene();
    }
}
