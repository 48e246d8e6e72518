/*
 * Drives a lane-based runner character: each frame it reads swipe input, moves forward and toward
 * a target lane, checks the ground, and checks for head-on hits. Awake combines three per-frame
 * steps into one delegate that Update invokes, and Bump removes all three, which is how a crash
 * freezes the character. The power-ups Rush, Antigravity, AttackRun and Fly each start a
 * GameCenter timed action with an optional repeating callback and an end callback. Collecting one
 * again while it is active adds ten seconds instead of starting it over. A coroutine keeps
 * spawning catchable runners ahead, and the character grabs them on contact. The layer masks use 3
 * for ground and obstacles, 9 for runners and 6 for coins, and layer 7 marks an item as collected.
 */
using System.Collections;
using System.Collections.Generic;
using Animancer;
using UnityEngine;
using RayFire;
using DarkTonic.MasterAudio;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using DG.Tweening;
using UnityEngine.UI;

public class Staff : MonoBehaviour
{
    /// <summary>
    /// Signature of the per-frame steps combined in myupdate.
    /// </summary>
    private delegate void NormalAction();
    [SerializeField]
    private bool isground = false;
    /// <summary>
    /// Setting the run name plays that animation at once. Once isDie is set, assignments are
    /// ignored, so a power-up that ends later cannot replace the Bump pose.
    /// </summary>
    private string RunName { get { return run_name; } set { if (!isDie) { run_name = value; M_AnimancerAnimation.GotoAnimtion(value); } } }
    /// <summary>
    /// JudgeIsGround calls this on every grounded frame. Landing from a Fall state replays the run
    /// animation and resets the state to Ground. Ground_Y is taken while the old value is still
    /// true, so it tracks the height while grounded and keeps the take-off height on the frame the
    /// character leaves the ground.
    /// </summary>
    private bool IsGround { get { return isground; } set { if (JudgeState.Contains("Fall")) { M_AnimancerAnimation.GotoAnimtion(RunName); JudgeState = "Ground"; } if (isground) Ground_Y = M_Transform.position.y; isground = value; } }
    [SerializeField]
    private string JudgeState = "Ground";
    public Transform M_TRANSFORM { get => M_Transform; }
    /// <summary>
    /// Gesture gate: it is 0 while a press is held and unused, and -1 after release. Lane changes,
    /// a started Jump and Roll increment it, so one press yields at most one of those actions until
    /// a new press resets it to 0.
    /// </summary>
    private int FingerOver = -1;
    public float PlayerSpeed = 10f, PlayerJumpStrength = 150f;
    public float Ground_Y;
    private string run_name = "Run";
    private bool god = false, isDie = false, MoveStop = false, FlyMode = false;
    /// <summary>
    /// Target lane; only x is used. Starting from -0.4, 0 or 0.4, Left and Right keep it on one of
    /// those three values.
    /// </summary>
    public Vector2 Aimpos;
    /// <summary>
    /// Raised here once per spawned runner; spawning pauses while it is 4 or more.
    /// </summary>
    public int PlayerCount = 0;
    /// <summary>
    /// Seconds between spawn attempts. SpawnPlayer reads it on every loop, so Fly's changes apply
    /// from the next wait.
    /// </summary>
    private float SpawnPlayerSpeed = 2f;
    public GameObject RushFx, GravityFx, AttackFx, FlyFx, PlayerCatchFx;
    private RaycastHit GroundLine;
    [SerializeField]
    private RayFire.RayfireBomb Bomb, FlyBomb;
    /// <summary>
    /// Offset from the pivot to the feet. It is the origin of the ground ray and the base of the
    /// front and side rays.
    /// </summary>
    [SerializeField]
    private Vector3 FootOffset;
    /// <summary>
    /// Added to FootOffset for the forward and sideways rays. Roll sets its y to 0.15 and back to
    /// 0.22 when the roll animation's callback runs.
    /// </summary>
    [SerializeField]
    private Vector3 FrontOffset;
    private void OnClick(InputAction.CallbackContext obj)
    {
        FingerOver = 0;
    }
    private void OnClickup(InputAction.CallbackContext obj)
    {
        FingerOver = -1;
    }
    /// <summary>
    /// Per-frame work. Bump removes every step, so input, movement and ground checks all stop
    /// together.
    /// </summary>
    private NormalAction myupdate;
    [SerializeField] private Rigidbody M_Rigidbody;
    [SerializeField] private Transform M_Transform;
    [SerializeField] private AnimationCollictiones M_AnimancerAnimation;
    private void Awake()
    {
        myupdate += UpdateInput;
        myupdate += PlayerMove;
        myupdate += JudgeIsGround;
        StartCoroutine(SpawnPlayer());
        // Subscribes to GameCenter's input actions, so GameCenter.instance must exist before this
        // Awake runs.
        ClickInput();
    }

    private void Update()
    {

        // Null-conditional because Bump can leave the delegate empty.
        myupdate?.Invoke();
    }
    private IEnumerator SpawnPlayer()
    {
        while (true)
        {
            if (PlayerCount < 4)
            {
                // The lane offset is taken from the current x: the integer Random.Range(0, 3)
                // gives 0, 1 or 2, so 2 gives -0.4 + 0.8 = 0.4. The spot is 0.6 up and a float
                // distance of 8 to 15 ahead.
                Vector3 SpawnPos = M_Transform.position + new Vector3(-0.4f + Random.Range(0, 3) * 0.4f, 0.6f, Random.Range(8, 15f));
                // A 0.5 sphere on layer 3 skips this attempt when an obstacle occupies the spot;
                // the next try comes only after the interval.
                Collider[] blockers = Physics.OverlapSphere(SpawnPos, 0.5f, 1 << 3);
                if (blockers.Length == 0)
                {
                    PlayerCount++;
                    // The new runner is registered with MapSpawn and initialised before the next
                    // wait.
                    GameObject runner = GameCenter.instance.GetObject_Path("Prefab/跑酷素材/Player/Player", SpawnPos, Quaternion.identity);
                    MapSpawn.Instance.AddAllSpawned(runner.transform);
                    runner.GetComponent<Player>().Init();
                }
            }
            yield return new WaitForSeconds(SpawnPlayerSpeed);
        }
    }
    public float Randius = 1f;
    private RaycastHit JudgeDie, JudgeCatch, GetGroundPos, GetCollider;
    private void JudgeIsGround()
    {
        // The ray reaches only 0.05 below the feet, so grounded means almost touching a layer 3
        // collider.
        bool grounded = Physics.Raycast(new Ray(M_Transform.position + FootOffset, Vector3.down), out GroundLine, 0.05f, 1 << 3);
        Debug.DrawRay(M_Transform.position + FootOffset, Vector3.down * 0.05f, IsGround ? Color.yellow : Color.green);
        if (grounded)
        {
            IsGround = true;
        }
        else
        {
            // Without this guard, every airborne frame would call the setter, and a Fall state
            // would replay the run animation and reset to Ground in mid-air.
            if (IsGround)
            {
                IsGround = false;
            }
        }
        // Turns Sky into Fall once the character is descending; the next grounded frame uses this
        // to restart the run animation.
        if (M_Rigidbody.velocity.y < -0.1f && JudgeState.Contains("Sky")) JudgeState = "Fall";
    }
    private void PlayerMove()
    {
        if (!MoveStop && !FlyMode)
        {
            // Eases 15% of the remaining gap per frame. From x 0 toward 0.4, the first frame
            // reaches 0.06 and the next 0.111, so the rate depends on frame rate.
            M_Transform.position = Vector3.Lerp(M_Transform.position, new Vector3(Aimpos.x, M_Transform.position.y, M_Transform.position.z), 0.15f);
            // Translate moves along the object's own forward axis.
            transform.Translate(Vector3.forward * PlayerSpeed * Time.deltaTime);
        }
    }
    private void ClickInput()
    {
        GameCenter.instance.playerinput.Player.ActionOver.started += OnClick;
        GameCenter.instance.playerinput.Player.ActionOver.canceled += OnClickup;
    }
    private void UpdateInput()
    {

        // A short 0.1 forward ray from the front point. A layer 3 hit here counts as a head-on
        // collision and is handled at the end of this method.
        bool judge = Physics.Raycast(new Ray(M_Transform.position + FootOffset + FrontOffset, Vector3.forward), out JudgeDie, 0.1f, 1 << 3);
        Debug.DrawRay(M_Transform.position + FootOffset + FrontOffset, Vector3.forward * 0.1f, judge ? Color.yellow : Color.green);
        // Runners on layer 9 within 0.3 are caught whatever the input.
        Collider[] judgecatch = Physics.OverlapSphere(M_Transform.position, 0.3f, 1 << 9);
        // Swipes act only while a press is open and unused. A swipe is a Drag reading beyond 60 or
        // -60 on either axis.
        if (FingerOver == 0)
        if (!MoveStop)
        {
            if (GameCenter.instance.playerinput.Player.Drag.ReadValue<Vector2>().x > 60)
            {
                    Right();
            }
            if (GameCenter.instance.playerinput.Player.Drag.ReadValue<Vector2>().x < -60)
            {
                    Left();
            }
            // FingerOver is checked again because a lane change above may already have used the
            // press this frame. Vertical swipes are ignored in flight.
            if (!FlyMode && FingerOver == 0)
            {
                if (GameCenter.instance.playerinput.Player.Drag.ReadValue<Vector2>().y > 60)
                {
                    // While AttackFx is active, an up swipe becomes the arcing attack jump.
                    if (AttackFx.activeSelf)
                    {
                        AttackJump();
                    }
                    else
                    {
                        Jump();
                    }

                }
                if (GameCenter.instance.playerinput.Player.Drag.ReadValue<Vector2>().y < -60)
                {
                    Roll();
                }
            }
        }
        // Only the first overlapping runner is taken per frame; any others are picked up on later
        // frames.
        if (judgecatch.Length != 0)
        {
            CatchPlayer(judgecatch[0].gameObject);
        }
        // With Rush active the obstacle is pushed away; otherwise Bump ends the run unless god is
        // set.
        if (judge)
        {
            if (RushFx.activeSelf)
                RushHit();
            else Bump();
        }
    }
    /// <summary>
    /// Runners whose delayed catch is pending. The list blocks a second catch of the same runner
    /// during the 0.6 s window, and each entry is removed when its callback runs.
    /// </summary>
    List<GameObject> precatchplayer = new List<GameObject>();
    private void CatchPlayer(GameObject aim)
    {
        if (!precatchplayer.Contains(aim))
        {
            precatchplayer.Add(aim);
            // The visible catch resolves 0.6 s later, while the UI count below is raised at once.
            GameCenter.instance.AddTimingAction(0.6f,null,()=> {
                // The first catch switches PlayerCatchFx on, so the extra prefab appears from the
                // second catch on.
                if (PlayerCatchFx.activeSelf)
                {
                    GameCenter.instance.PutObject(GameCenter.instance.GetObject_Path("Prefab/跑酷素材/Player/被绑架的主角", M_Transform.position + Vector3.forward * 0.2f, Quaternion.Euler(0, 180, 0)), 4);
                }
                MasterAudio.PlaySound3DAtVector3("耳光", M_Transform.position);
                aim.GetComponent<Player>().SetDie();
                GameCenter.instance.PutObject(aim, 0);
                GameCenter.instance.PutObject(GameCenter.instance.GetObject_Path("Prefab/跑酷素材/FX/Clouds", aim.transform.position, Quaternion.Euler(0, 180, 0)), 4);
                PlayerCatchFx.SetActive(true);
                precatchplayer.Remove(aim);
            });
            // The catch animation is skipped while flying so the flight pose stays.
            if (!FlyMode) M_AnimancerAnimation.GotoAnimtion("CatchPlayer");
            GameCenter.instance.UI_F_AddPlayerCount();
        }
    }
    private void Left()
    {
        // Allowed only from x 0 or 0.4, so a move never takes Aimpos.x below -0.4.
        if (Aimpos.x - 0.4f >= -0.4f)
        {
            // A 0.35 sideways ray. An obstacle beside the character turns the lane change into a
            // kick that flings it.
            bool judge = Physics.Raycast(new Ray(M_Transform.position + FootOffset + FrontOffset, Vector3.left), out GetCollider, 0.35f, 1 << 3);
            Debug.DrawRay(M_Transform.position + FootOffset + FrontOffset, Vector3.forward * 0.35f, judge ? Color.yellow : Color.green);
            Aimpos.x -= 0.4f;
            FingerOver++;
            // RaycastHit is a struct, so this copy keeps the hit for the 0.15 s callback even
            // after later casts overwrite GetCollider.
            RaycastHit getcollider = GetCollider;
            MasterAudio.PlaySound3DAtVector3("挥舞条子", M_Transform.position);
            if (judge)
            {
                if (!FlyMode) M_AnimancerAnimation.GotoAnimtion("LeftFoot");
                GameCenter.instance.AddTimingAction(0.15f, null, () => {
                    GameCenter.instance.Shake_Camera();
                    MasterAudio.PlaySound3DAtVector3("踢车_1", M_Transform.position);
                    GameCenter.instance.PutObject(GameCenter.instance.GetObject_Path("Prefab/跑酷素材/Player/EnergyExplosionYellow", getcollider.point + Vector3.up * 0.3f + Vector3.forward * 0.6f + Vector3.left * 0.2f, Quaternion.identity), 4f);
                    // The obstacle tweens to 4 units left of the character's x at callback time,
                    // spinning over 1 s.
                    getcollider.collider.transform.DOMoveX(M_Transform.position.x - 4, 1f);
                    getcollider.collider.transform.DORotate(new Vector3(0, 360, 0), 1);
                });
            }
            else
            if (!FlyMode) M_AnimancerAnimation.GotoAnimtion("Left");
        }
    }
    private void Right()
    {
        // Mirror of Left: allowed only from x 0 or -0.4, so a move never takes Aimpos.x past 0.4.
        if (Aimpos.x + 0.4f <= 0.4f)
        {
            bool judge = Physics.Raycast(new Ray(M_Transform.position + FootOffset + FrontOffset, Vector3.right), out GetCollider, 0.35f, 1 << 3);
            Debug.DrawRay(M_Transform.position + FootOffset + FrontOffset, Vector3.forward * 0.35f, judge ? Color.yellow : Color.green);
            RaycastHit getcollider = GetCollider;
            MasterAudio.PlaySound3DAtVector3("挥舞条子", M_Transform.position);
            if (judge)
            {
                if (!FlyMode) M_AnimancerAnimation.GotoAnimtion("RightFoot");
                GameCenter.instance.AddTimingAction(0.15f, null, () => {
                    GameCenter.instance.Shake_Camera();
                    MasterAudio.PlaySound3DAtVector3("踢车_1", M_Transform.position);
                    GameCenter.instance.PutObject(GameCenter.instance.GetObject_Path("Prefab/跑酷素材/Player/EnergyExplosionYellow", getcollider.point + Vector3.up * 0.3f + Vector3.forward * 0.6f + Vector3.right * 0.2f, Quaternion.identity), 4f);
                    getcollider.collider.transform.DOMoveX(M_Transform.position.x + 4, 1f);
                    getcollider.collider.transform.DORotate(new Vector3(0, 360, 0), 1);
                });
            }
            else
            if (!FlyMode) M_AnimancerAnimation.GotoAnimtion("Right");
            // The cast above uses the transform rather than Aimpos, so updating Aimpos after it,
            // unlike in Left, changes nothing.
            Aimpos.x += 0.4f;
            FingerOver++;
        }
    }
    private void RushHit()
    {
        // This 0.35 ray is longer than the 0.1 collision ray from the same point, so it reaches
        // the obstacle that caused the call.
        bool judge = Physics.Raycast(new Ray(M_Transform.position + FootOffset + FrontOffset, Vector3.forward), out GetCollider, 0.35f, 1 << 3);
        Debug.DrawRay(M_Transform.position + FootOffset + FrontOffset, Vector3.forward * 0.35f, judge ? Color.yellow : Color.green);
        RaycastHit getcollider = GetCollider;
        if (judge)
        {
            GameCenter.instance.Shake_Camera();
            GameCenter.instance.PutObject(GameCenter.instance.GetObject_Path("Prefab/跑酷素材/Player/EnergyExplosionYellow", getcollider.point, Quaternion.identity), 4f);
            // (Vector3.one + Vector3.left) is (0, 1, 1), so the obstacle tweens to 4 units up and
            // 4 ahead of the character.
            getcollider.collider.transform.DOMove(M_Transform.position + (Vector3.one + Vector3.left) * 4, 1);
        }
    }

    bool Is_Antigravity = false;
    TimeAction Antigravity_Key;
    private void Antigravity()
    {
        if (!Is_Antigravity)
        {
            Is_Antigravity = true;
            GravityFx.SetActive(true);
            // Each time it runs, the second argument lifts layer 3 objects within 3 units that are
            // below y 1 and not tagged None, at 2 units per second scaled by Time.deltaTime. The
            // end callback lowers them to y 0 over 1.5 s.
            Antigravity_Key = GameCenter.instance.AddTimingAction(10f, () => { 
                Collider[] nearby = Physics.OverlapSphere(M_Transform.position, 3f, 1 << 3);
                foreach (var i in nearby)
                {
                    if (!i.gameObject.CompareTag("None") && i.transform.position.y < 1)
                        i.transform.Translate(Vector3.up * Time.deltaTime * 2);
                }
            },()=> {
                GravityFx.SetActive(false);
                Is_Antigravity = false;
                Collider[] nearby = Physics.OverlapSphere(M_Transform.position, 3f, 1 << 3);
                foreach (var i in nearby)
                {
                    if (!i.gameObject.CompareTag("None"))
                        i.transform.DOMoveY(0, 1.5f).SetEase(Ease.InOutSine);
                }
            });
        }
        else
        GameCenter.instance.SearchTimingAction(Antigravity_Key).DurationTime += 10f;
    }
    private void Roll()
    {
        FrontOffset.y = 0.15f;
        // Resetting to Ground drops any Sky or Fall state. JudgeIsGround then cannot mark it Fall,
        // and landing will not replay the run animation over the roll.
        JudgeState = "Ground";
        MasterAudio.PlaySound3DAtVector3("翻滚", M_Transform.position);
        M_AnimancerAnimation.GotoAnimtion("Roll", 0.15f, FadeMode.FromStart, () => FrontOffset.y = 0.22f);
        FingerOver++;
    }
    private void Jump()
    {
        // Checking the playing clip's name blocks a second jump while a Jump or Fall clip is
        // playing.
        if (!M_AnimancerAnimation.GetAnimationName().Contains("Jump") && !M_AnimancerAnimation.GetAnimationName().Contains("Fall"))
        {
            MasterAudio.PlaySound3DAtVector3("起跳", M_Transform.position);
            M_AnimancerAnimation.GotoAnimtion("Jump");
            // Applies PlayerJumpStrength (150 by default) along y with the default
            // ForceMode.Force.
            M_Rigidbody.AddForce(0, PlayerJumpStrength, 0);
            JudgeState = "Sky";
            FingerOver++;
        }
    }
    private void Bump()
    {
        // While god is set (during AttackRun or Fly), obstacles don't end the run.
        if (!god)
        {
            M_AnimancerAnimation.GotoAnimtion("Bump");
            // Removing the three steps stops all further input, movement and ground checks, and
            // isDie makes later RunName writes ignored.
            myupdate -= UpdateInput;
            myupdate -= PlayerMove;
            myupdate -= JudgeIsGround;
            isDie = true;
            GameCenter.instance.AddTimingAction(1, null, () => GameCenter.instance.UIFUNCTION_GameOver());
            MasterAudio.PlaySound3DAtVector3("主角撞", M_Transform.position);
        }
    }
    private TimeAction RushTime_Key;
    private void Rush()
    {
        // Checking the effect, not the run name, keeps one Rush timer even when Run2 took over the
        // run name. The end callback leaves Run2 in place if it took over meanwhile.
        if (!RushFx.activeSelf)
        {
            RushFx.SetActive(true);
            RunName = "Rush";
            PlayerSpeed += 2;
            GameCenter.instance.PutObject(GameCenter.instance.GetObject_Path("Prefab/跑酷素材/FX/MagicBuffYellow", M_Transform.position, Quaternion.Euler(-90, 0, 0)), 4f);
            RushTime_Key = GameCenter.instance.AddTimingAction(10f, null, () => { if (!RunName.Contains("Run2")) RunName = "Run"; PlayerSpeed -= 2; RushFx.SetActive(false); });
        }
        else
            GameCenter.instance.SearchTimingAction(RushTime_Key).DurationTime += 10f;
    }
    private TimeAction Attack_key;
    private void AttackRun()
    {
        if (!AttackFx.activeSelf)
        {
            RunName = "Run2";
            PlayerSpeed++;
            god = true;
            AttackFx.SetActive(true);
            // While active, each run of the second argument shatters obstacles within 0.1 and
            // fires Bomb. The end callback restores Run, the speed and god.
            Attack_key = GameCenter.instance.AddTimingAction(10f, () => { DestroyAroundTrain(0.1f); Bomb.Explode(); }, () => { RunName = "Run"; PlayerSpeed--; AttackFx.SetActive(false); god = false; });
        }
        else
            GameCenter.instance.SearchTimingAction(Attack_key).DurationTime += 10f;
    }
    private void AttackJump()
    {
        // MoveStop pauses PlayerMove and swipe handling during the arc, and FreezeAll keeps
        // physics from fighting the tweened position.
        MoveStop = true;
        M_AnimancerAnimation.GotoAnimtion("Jump_Attack");
        // The arc runs from the start to 3 units ahead, with the control point 1 unit above the
        // point GetBetweenPoint returns at 0.5. From z 10 it ends at z 13.
        Vector3 startpos = M_Transform.position, endpos = startpos + new Vector3(0, 0, 3), midpos = MyTools.GetBetweenPoint(startpos, endpos, 0.5f) + Vector3.up;
        float t = 0;
        M_Rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        MasterAudio.PlaySound3DAtVector3("呼", M_Transform.position);
        // t rises linearly from 0 to 1 over 0.4 s, and each update places the character on the
        // curve.
        DOTween.To(() => t, X => t = X, 1, 0.4f).SetEase(Ease.Linear).OnUpdate(() => { M_Transform.position = MyTools.GetBezierPoint(t, startpos, midpos, endpos); }).OnComplete(() => {
            MasterAudio.PlaySound3DAtVector3("撞击", M_Transform.position);
            DestroyAroundTrain(1f);
            Bomb.Explode();
            // Returns to FreezeRotation so the body moves under physics again.
            M_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            GameCenter.instance.Shake_Camera();
            GameCenter.instance.PutObject(GameCenter.instance.GetObject_Path("Prefab/跑酷素材/FX/MagicNovaYellow", GravityFx.transform.position, Quaternion.Euler(-90, 0, 0)), 1f);
            MoveStop = false;
        });
    }
    private TimeAction Fly_Key;
    private void Fly()
    {
        if (!FlyMode)
        {
            FlyMode = true;
            god = true;
            // Tilts 30° about x while flying, which is why the tick below moves along world
            // forward instead of using Translate.
            M_Transform.DORotate(new Vector3(30, 0, 0), 1);
            MasterAudio.PlaySound3DAtVector3("获得火箭", M_Transform.position);
            M_AnimancerAnimation.GotoAnimtion("FlyBefore");
            GameCenter.instance.AddTimingAction(1, null, () => {
                M_AnimancerAnimation.GotoAnimtion("Fly");
                FlyFx.SetActive(true);
                Ground_Y += 0.2f;
            });
            PlayerSpeed += 6;
            SpawnPlayerSpeed = 0.5f;
            // FreezeAll holds the height at the tweened 0.3 instead of letting gravity act.
            M_Rigidbody.constraints = RigidbodyConstraints.FreezeAll;
            M_Transform.DOMoveY(0.3f, 0.3f);
            // PlayerMove does nothing while FlyMode is set, so this tick does the lane easing and
            // forward motion itself. It also shatters obstacles within 3, explodes FlyBomb, and
            // pulls in runners and coins.
            Fly_Key = GameCenter.instance.AddTimingAction(10, () => {
                M_Transform.position = Vector3.Lerp(M_Transform.position, new Vector3(Aimpos.x, M_Transform.position.y, M_Transform.position.z), 0.15f);
                M_Transform.position += Vector3.forward * PlayerSpeed * Time.deltaTime;
                DestroyAroundTrain(3f);
                FlyBomb.Explode();
                AttractThing(9);
                AttractThing(6, "金币");
            }, 
                () => {
                    // Rotation and height return over 0.7 s. God, speed, FlyMode and Ground_Y are
                    // reset 0.7 s later, and the spawn interval becomes 3.
                    M_Transform.DORotate(Vector3.zero, 0.7f);
                    M_Transform.DOMoveY(0, 0.7f);
                    M_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                    M_AnimancerAnimation.GotoAnimtion("FlyBefore");
                    FlyFx.SetActive(false);
                    GameCenter.instance.AddTimingAction(0.7f, null, () => {
                        M_AnimancerAnimation.GotoAnimtion(RunName);
                        god = false;
                        PlayerSpeed -= 6; FlyMode = false;
                        Ground_Y -= 0.2f;
                        SpawnPlayerSpeed = 3;
                    });
            // Runners within 3 units at the end are caught, and coins there are tweened to the
            // character.
            Collider[] judgecatch = Physics.OverlapSphere(M_Transform.position, 3f, 1 << 9);
                    foreach (var i in judgecatch)
                    {
                        CatchPlayer(i.gameObject);
                    }
                    Collider[] judgecoin = Physics.OverlapSphere(M_Transform.position, 3f, 1 << 6);
                    foreach(var Coin in judgecoin)
                    {
                        if(Coin.name.Contains("金币"))
                        { 
                            Coin.transform.DOMove(M_Transform.position + Vector3.up * 0.3f, 0.4f).OnComplete(() => {
                                // Layer 7 marks the coin as collected, matching the check in
                                // OnTriggerEnter.
                                Coin.gameObject.layer = 7;
                                Coin.transform.GetChild(0).gameObject.layer = 7;
                                MasterAudio.PlaySound3DAtVector3("金币", M_Transform.position);
                            });
                        }
                    }
                }
                );
        }
        else 
            GameCenter.instance.SearchTimingAction(Fly_Key).DurationTime += 10f;
    }
    /// <summary>
    /// Runs on each flight tick; the name filter applies only when a name is given.
    /// </summary>
    private void AttractThing(int layer,string name = null)
    {
        Collider[] judge = Physics.OverlapSphere(M_Transform.position, 3f, 1 << layer);
        foreach (var target in judge)
        {
            if (name == null || target.name.Contains(name))
            {
                Transform Moving = target.transform;
                // Runners are stopped, then caught once within 0.3 of the point 0.3 above the
                // character.
                if (layer == 9)
                {
                    target.GetComponent<Player>().Stop();
                    if (Vector3.Distance(Moving.position, M_Transform.position + Vector3.up * 0.3f) < 0.3f) CatchPlayer(target.gameObject);
                }
                else
                if (layer == 6){
                    // Coins are marked collected once within the same 0.3 distance of that point.
                    if (Vector3.Distance(Moving.position, M_Transform.position + Vector3.up * 0.3f) < 0.3f)
                    {
                        Moving.gameObject.layer = 7;
                        Moving.GetChild(0).gameObject.layer = 7;
                        MasterAudio.PlaySound3DAtVector3("金币", M_Transform.position);
                    }
                }
                // Each matched object orbits that point about world forward at 180° per second and
                // is parented to the character so it travels along.
                Moving.RotateAround(M_Transform.position + Vector3.up * 0.3f, Vector3.forward, 180 * Time.deltaTime);
                Moving.parent = M_Transform;
                // First the depth gap closes by 10% per call toward the character's z + 0.04 until
                // it is within 0.05. A gap of 1.0 becomes 0.904 after one call. After that the
                // object drifts 2% per call toward the centre point.
                if (MyTools.GetAbs(Moving.position.z - M_Transform.position.z) > 0.05f)
                {
                    Moving.position = Vector3.Lerp(Moving.position, new Vector3(Moving.position.x, Moving.position.y, M_Transform.position.z + 0.04f), 0.1f);
                }
                else
                {
                    Moving.position = Vector3.Lerp(Moving.position, M_Transform.position + Vector3.up * 0.3f, 0.02f);
                }
            }
        }
    }
    private void DestroyAroundTrain(float Range)
    {
        // Targets layer 3 obstacles within Range; names containing Road are skipped.
        Collider[] judge = Physics.OverlapSphere(M_Transform.position, Range, 1 << 3);
        foreach (var obstacle in judge)
        {
            if (!obstacle.gameObject.name.Contains("Road"))
            {
                // Objects whose name holds the string also mapped to train_Slope below are removed
                // from MapSpawn through their parent transform.
                if (!obstacle.gameObject.name.Contains("斜面")) { 
                    MapSpawn.Instance.AllSpawnedRemoveAt(obstacle.transform);
                }
                else { 
                    MapSpawn.Instance.AllSpawnedRemoveAt(obstacle.transform.parent);
                }
                // The fragment prefab is chosen by name: the first matching string wins, and
                // train_Yellow is the fallback.
                string Res_Name = "train_Yellow";
                if (obstacle.gameObject.name.Contains("列车_蓝"))
                    Res_Name = "train_Blue";
                else if (obstacle.gameObject.name.Contains("列车_红"))
                    Res_Name = "train_Red";
                else if (obstacle.gameObject.name.Contains("路障"))
                    Res_Name = "障碍";
                else if (obstacle.gameObject.name.Contains("斜面"))
                    Res_Name = "train_Slope";
                // The fragment root is initialised at the obstacle's position, then reset and
                // handed back with PutObject 4 s later.
                RayfireRigidRoot m_rigidroot = GameCenter.instance.GetObject_Preload_Name(Res_Name, obstacle.transform.position, Quaternion.identity).GetComponent<RayfireRigidRoot>();
                m_rigidroot.Initialize();
                MasterAudio.PlaySound3DAtVector3("破碎", M_Transform.position);
                MasterAudio.PlaySound3DAtVector3("碎片掉落", M_Transform.position);
                GameCenter.instance.AddTimingAction(4, null, () => { 
                    m_rigidroot.ResetRigidRoot();
                    GameCenter.instance.PutObject(m_rigidroot.gameObject, 0); });
            }
        }
    }
    public void Run()
    {
        // Replays whichever run animation the current mode has set.
        M_AnimancerAnimation.GotoAnimtion(RunName);
    }
    private void OnDrawGizmosSelected() {
        // Editor-only marker of the feet point, drawn with radius Randius.
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(M_Transform.position + FootOffset, Randius);
    }
    //碰撞
    private void OnTriggerEnter(Collider other)
    {
        // Matches the collider's exact object name. Each named case checks for layer 7 first and
        // then sets layer 7 on the object and its first child, so a pickup already collected does
        // nothing if touched again.
        switch (other.name)
        {
            case "金币":
                if (other.gameObject.layer != 7)
                {
                    other.gameObject.layer = 7;
                    other.transform.GetChild(0).gameObject.layer = 7;
                    MasterAudio.PlaySound3DAtVector3("金币", M_Transform.position);
                }
                break;
            case "增强1":
                if (other.gameObject.layer != 7)
                {
                    // Starts Rush or extends it before the pickup is marked.
                    Rush();
                    other.gameObject.layer = 7;
                    other.transform.GetChild(0).gameObject.layer = 7;
                    MasterAudio.PlaySound3DAtVector3("获得道具", M_Transform.position);
                }
                break;
            case "磁铁":
                if (other.gameObject.layer != 7)
                {
                    Antigravity();
                    other.gameObject.layer = 7;
                    other.transform.GetChild(0).gameObject.layer = 7;
                    MasterAudio.PlaySound3DAtVector3("获得道具", M_Transform.position);
                }
                break;
            case "金骷髅":
                if (other.gameObject.layer != 7)
                {
                    AttackRun();
                    other.gameObject.layer = 7;
                    other.transform.GetChild(0).gameObject.layer = 7;
                    MasterAudio.PlaySound3DAtVector3("获得道具", M_Transform.position);
                }
                break;
            case "喷气背包":
                if (other.gameObject.layer != 7)
                {
                    Fly();
                    other.gameObject.layer = 7;
                    other.transform.GetChild(0).gameObject.layer = 7;
                    MasterAudio.PlaySound3DAtVector3("获得道具", M_Transform.position);
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Plays a named MasterAudio sound at the character's current position.
    /// </summary>
    public void PlaySound(string SoundName) => MasterAudio.PlaySound3DAtVector3(SoundName, M_Transform.position);
}
