/*
 * Runs the chase-runner scene through xUnit, one test per gameplay job, and then checks the pool
 * and the timed actions those jobs rely on. Each test drives the scene only by swipes, raw input,
 * placed objects and simulated waits, and then reads back positions, animation names, UI state and
 * printed sound lines. Sounds are counted from console output, so the writer set up in the
 * constructor must capture every line a test prints. Runner checks use only objects that are
 * active, so pooled copies that are inactive are never counted.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scene is the engine's static state: one test at a time, each on a new scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job, played through the example's scene, then the rules they rest on.</summary>
public class JobTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with a new scene and an
    /// empty output buffer.
    /// </summary>
    private readonly Scene scene = new Scene();
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Sends console output to this test's buffer, which is where Sounds reads the printed sound
    /// lines.
    /// </summary>
    public JobTests() => Console.SetOut(output);

    private Vector3 Position => scene.Chaser.M_TRANSFORM.position;
    private string Animation => scene.Animation.GetAnimationName();
    /// <summary>
    /// Counts only lines that match "sound " plus the name exactly, so a name never matches a
    /// longer name that starts with it.
    /// </summary>
    private int Sounds(string name) => output.ToString().Split('\n').Count(l => l == "sound " + name);
    /// <summary>
    /// Reads the host's object list and keeps only objects that are active in the hierarchy and
    /// have the exact name, which leaves out pooled objects that are inactive.
    /// </summary>
    private GameObject[] Active(string name) => Host.objects.Where(o => o.activeInHierarchy && o.name == name).ToArray();

    [Fact]
    public void Run_MovesForwardAtPlayerSpeed()
    {
        scene.Wait(1);
        // At the asserted speed of 10, one second of running should give z of about 10, checked to
        // one decimal place.
        Assert.Equal(10, Position.z, 1);
        Assert.Equal("Run", Animation);
    }

    [Fact]
    public void RunnersSpawn_AheadInALane_AtMostFour_NotOnAnObstacle()
    {
        GameObject runner = Assert.Single(Active("Player"));
        Assert.InRange(runner.transform.position.z, 8, 15);
        // Rounds x to one decimal so that float drift still matches one of the three lane offsets.
        Assert.Contains(Math.Round(runner.transform.position.x, 1), new[] { -0.4, 0, 0.4 });
        // With the count set to four, no second runner may appear in the next 2.1 seconds.
        scene.Chaser.PlayerCount = 4;
        scene.Wait(2.1f);
        Assert.Single(Active("Player"));
        scene.Chaser.PlayerCount = 1;
        scene.Put("列车_红", 0, 1);
        scene.Wait(0.2f);
        // Fills the rows at 8.5, 10, 11.5, 13 and 14.5 in all three lanes, which is 15 blockers,
        // and checks that no runner spawns on top of them.
        for (float ahead = 8.5f; ahead < 16; ahead += 1.5f)
            for (int lane = -1; lane <= 1; lane++) scene.Put("列车_红", lane, ahead);
        scene.Wait(2);
        Assert.Single(Active("Player"));
        Assert.True(runner.transform.position.z > 20);
    }

    [Fact]
    public void Ground_LandingRestoresTheRunAndAllowsTheNextJump()
    {
        scene.Swipe(0, 100);
        scene.Wait(0.3f);
        Assert.True(Position.y > 0.1f);
        scene.Wait(1);
        Assert.Equal(0, Position.y, 2);
        Assert.Equal("Run", Animation);
        scene.Swipe(0, 100);
        Assert.Equal(2, Sounds("起跳"));
    }

    [Fact]
    public void LaneChange_OneLanePerPress_WithinTheOuterLanes()
    {
        var input = scene.Center.playerinput.Player;
        input.ActionOver.Press();
        input.Drag.SetValue(new Vector2(100, 0));
        scene.Wait(0.1f);
        input.Drag.Release();
        input.ActionOver.Release();
        // The lane target moves one lane, to 0.4, as soon as the held drag is released, before any
        // wait.
        Assert.Equal(0.4f, scene.Chaser.Aimpos.x, 3);
        scene.Swipe(100, 0);
        scene.Wait(0.5f);
        Assert.Equal(0.4f, Position.x, 2);
        // Three left swipes from 0.4 go 0, then -0.4, then stay at -0.4 because that is the outer
        // lane.
        for (int i = 0; i < 3; i++) scene.Swipe(-100, 0);
        Assert.Equal(-0.4f, scene.Chaser.Aimpos.x, 3);
        // A diagonal with equal parts counts as a sideways move, from -0.4 to 0, and plays no jump
        // sound.
        scene.Swipe(100, 100);
        Assert.Equal(0, scene.Chaser.Aimpos.x, 3);
        Assert.Equal(0, Sounds("起跳"));
    }

    [Fact]
    public void Kick_SendsAnObstacleBesideFurtherThatWay()
    {
        GameObject train = scene.Put("列车_蓝", -1, 0);
        scene.Swipe(-100, 0);
        Assert.Equal("LeftFoot", Animation);
        scene.Wait(0.2f);
        Assert.NotEqual(new Vector3(0, 1, -2), scene.Camera.position);
        scene.Wait(1);
        Assert.InRange(train.transform.position.x, -4.5f, -4);
        Assert.Equal(360, train.transform.eulerAngles.y, 1);
        Assert.Equal(new Vector3(0, 1, -2), scene.Camera.position);
        Assert.Equal(1, Sounds("踢车_1"));
    }

    [Fact]
    public void Jump_NoSecondJumpInTheAir()
    {
        scene.Swipe(0, 100);
        Assert.Equal("Jump", Animation);
        scene.Wait(0.1f);
        // This second swipe comes 0.1 seconds into the first jump, so it must not add a second
        // jump sound.
        scene.Swipe(0, 100);
        scene.Wait(1);
        Assert.Equal(1, Sounds("起跳"));
    }

    [Fact]
    public void Roll_PassesUnderABarrier_ThenTheProbeIsBack()
    {
        scene.Put("路障", 0, 2);
        scene.Swipe(0, -100);
        scene.Wait(0.6f);
        // Passing z of 5 while rolling means the barrier at 2 did not stop the player.
        Assert.True(Position.z > 5);
        // A barrier placed after the roll has ended must end the game, which shows that normal
        // collision is back.
        scene.Put("路障", 0, 1);
        scene.Wait(1.2f);
        Assert.True(scene.GameOverPanel.activeSelf);
    }

    [Fact]
    public void Catch_RunnerInTheLaneIsCounted_ThenPooled()
    {
        GameObject runner = Active("Player")[0];
        // Maps the runner's lane x to a swipe. An x of 0.4 gives 100, -0.4 gives -100, and 0 gives
        // no sideways move.
        scene.Swipe(runner.transform.position.x * 250, 0);
        // Polls frame by frame, up to 300 frames, so the test does not depend on the exact frame
        // of the catch.
        for (int i = 0; i < 300 && scene.Counter.text == "0"; i++) scene.Wait(Scene.FrameTime);
        Assert.Equal("1", scene.Counter.text);
        Assert.Equal("CatchPlayer", Animation);
        scene.Wait(0.62f);
        Assert.False(runner.activeSelf);
        Assert.True(scene.Chaser.PlayerCatchFx.activeSelf);
        Assert.Single(Active("Clouds"));
        Assert.Equal(Active("Player").Length, scene.Chaser.PlayerCount);
    }

    [Fact]
    public void Crash_StopsMovingAndInput_ThenGameOver()
    {
        scene.Put("列车_蓝", 0, 2);
        scene.Wait(0.5f);
        float z = Position.z;
        Assert.Equal("Bump", Animation);
        Assert.False(scene.GameOverPanel.activeSelf);
        scene.Swipe(-100, 0);
        scene.Wait(0.7f);
        // The z saved right after the crash must not change, and the left swipe must leave the
        // lane target at 0.
        Assert.Equal(z, Position.z);
        Assert.Equal(0, scene.Chaser.Aimpos.x);
        Assert.True(scene.GameOverPanel.activeSelf);
    }

    [Fact]
    public void Coin_MarkedUsedWithASound_AUsedOneIgnored()
    {
        GameObject coin = scene.Put("金币", 0, 1), used = scene.Put("金币", 0, 2);
        // Layer 7 marks a coin as already taken. The taken coin's child must stay on layer 6, and
        // only one coin sound may play.
        used.layer = 7;
        scene.Wait(0.4f);
        Assert.Equal(7, coin.layer);
        Assert.Equal(7, coin.transform.GetChild(0).gameObject.layer);
        Assert.Equal(6, used.transform.GetChild(0).gameObject.layer);
        Assert.Equal(1, Sounds("金币"));
    }

    [Fact]
    public void Rush_KnocksObstaclesAway_ASecondPickUpAddsTenSeconds()
    {
        scene.Put("增强1", 0, 1);
        scene.Wait(0.2f);
        // The asserted speeds are 10 for a normal run and 12 during rush.
        Assert.Equal(12, scene.Chaser.PlayerSpeed);
        Assert.Equal("Rush", Animation);
        GameObject train = scene.Put("列车_红", 0, 2);
        scene.Wait(0.5f);
        Assert.True(train.transform.position.y > 1);
        scene.Put("金骷髅", 0, 1);
        scene.Wait(0.2f);
        scene.Put("增强1", 0, 1);
        // The second pickup comes about 0.9 seconds in. Speed is still 12 at about 15 seconds and
        // back to 10 at about 21 seconds.
        scene.Wait(14);
        Assert.Equal(12, scene.Chaser.PlayerSpeed);
        scene.Wait(6);
        Assert.Equal(10, scene.Chaser.PlayerSpeed);
        Assert.False(scene.Chaser.RushFx.activeSelf);
        Assert.False(scene.GameOverPanel.activeSelf);
    }

    [Fact]
    public void Magnet_LiftsNearbyObstacles_ThenEasesThemDown_ASecondPickUpAddsTenSeconds()
    {
        scene.Put("磁铁", 0, 1);
        GameObject train = scene.Put("列车_红", 1, 3);
        scene.Wait(0.3f);
        Assert.True(train.transform.position.y > 0.1f);
        scene.Put("磁铁", 0, 1);
        // The second magnet comes 0.3 seconds in, and the effect is still on at about 19.7
        // seconds.
        scene.Wait(19.4f);
        Assert.True(scene.Chaser.GravityFx.activeSelf);
        train = scene.Put("列车_红", 1, 2);
        scene.Wait(0.3f);
        Assert.True(train.transform.position.y > 0.1f);
        scene.Wait(0.3f);
        Assert.False(scene.Chaser.GravityFx.activeSelf);
        scene.Wait(1.6f);
        // The lifted train must be lowered back to y 0 within 1.6 seconds after the effect ends.
        Assert.Equal(0, train.transform.position.y, 3);
    }

    [Fact]
    public void GoldSkull_BreaksWhatItTouches_AttackJumps_UsedOneIsSilent()
    {
        GameObject skull = scene.Put("金骷髅", 0, 1);
        scene.Wait(0.2f);
        Assert.Equal("Run2", Animation);
        Assert.Equal(11, scene.Chaser.PlayerSpeed);
        // Moving the skull that was already taken onto the player must not play the pickup sound a
        // second time.
        skull.transform.position = Position;
        scene.Wait(0.1f);
        Assert.Equal(1, Sounds("获得道具"));
        GameObject train = scene.Put("列车_黄", 0, 2);
        scene.Wait(0.4f);
        Assert.False(train.activeSelf);
        GameObject beside = scene.Put("列车_红", 1, 3.5f);
        scene.Swipe(0, 100);
        Assert.Equal("Jump_Attack", Animation);
        scene.Wait(0.5f);
        Assert.False(beside.activeSelf);
        Assert.False(scene.GameOverPanel.activeSelf);
        scene.Put("增强1", 0, 1);
        scene.Put("金骷髅", 0, 2);
        scene.Wait(0.3f);
        // Rush gives 12 and the skull adds 1, so the speed is 13, which matches 11 for the skull
        // alone.
        Assert.Equal(13, scene.Chaser.PlayerSpeed);
    }

    [Fact]
    public void Jetpack_FliesAndPullsThingsIn_ThenLands()
    {
        scene.Put("喷气背包", 0, 1);
        scene.Wait(1);
        Assert.Equal(0.3f, Position.y, 2);
        Assert.Equal(16, scene.Chaser.PlayerSpeed);
        GameObject train = scene.Put("列车_蓝", 0, 2), coin = scene.Put("金币", 1, 2);
        scene.Wait(2);
        Assert.False(train.activeSelf);
        Assert.Equal(7, coin.layer);
        scene.Wait(9);
        Assert.Equal(0, Position.y, 2);
        Assert.Equal(10, scene.Chaser.PlayerSpeed);
        Assert.True(int.Parse(scene.Counter.text) > 2);
        Assert.NotEmpty(Active("被绑架的主角"));
        Assert.False(scene.GameOverPanel.activeSelf);
    }

    [Fact]
    public void BreakObstacles_PrebrokenCopiesStandInTheirPlace_ThenArePooled()
    {
        scene.Put("喷气背包", 0, 1);
        scene.Wait(1);
        string[] names = { "列车_蓝", "列车_黄", "列车_红", "路障", "斜面" }, copies = { "train_Blue", "train_Yellow", "train_Red", "障碍", "train_Slope" };
        // The expression i % 3 - 1 puts the five obstacles in lanes -1, 0, 1, -1 and 0, each at 3
        // ahead.
        GameObject[] things = names.Select((name, i) => scene.Put(name, i % 3 - 1, 3)).ToArray();
        scene.Wait(0.1f);
        for (int i = 0; i < names.Length; i++)
        {
            Assert.False(things[i].activeSelf);
            // Each broken obstacle must have exactly one active copy, at the same position as the
            // original.
            Assert.Equal(things[i].transform.position, Assert.Single(Active(copies[i])).transform.position);
        }
        scene.Wait(4);
        Assert.All(copies, copy => Assert.Empty(Active(copy)));
    }

    [Fact]
    public void AnimationEvents_RunPlaysTheCurrentRun_PlaySoundPlays()
    {
        scene.Put("增强1", 0, 1);
        scene.Wait(0.2f);
        scene.Swipe(100, 0);
        // Calling the Run animation event during rush must keep the "Rush" animation and must not
        // play "Run".
        scene.Chaser.Run();
        Assert.Equal("Rush", Animation);
        scene.Chaser.PlaySound("脚步");
        Assert.Equal(1, Sounds("脚步"));
    }

    [Fact]
    public void Pool_HandsAReturnedObjectOutOnceAgain_AfterItsDelay()
    {
        string path = "Prefab/跑酷素材/FX/Clouds";
        GameObject cloud = scene.Center.GetObject_Path(path, Vector3.zero, Quaternion.identity);
        // A delayed return leaves the object active until its delay has passed, so it is still
        // active at 0.4 seconds.
        scene.Center.PutObject(cloud, 0.5f);
        scene.Wait(0.4f);
        Assert.True(cloud.activeSelf);
        scene.Wait(0.2f);
        // An immediate return deactivates the object right away.
        scene.Center.PutObject(cloud, 0);
        Assert.False(cloud.activeSelf);
        Assert.Same(cloud, scene.Center.GetObject_Path(path, Vector3.one, Quaternion.identity));
        Assert.Equal(Vector3.one, cloud.transform.position);
        // The cloud was returned twice but is handed out only once, so the next request builds a
        // different object.
        Assert.NotSame(cloud, scene.Center.GetObject_Path(path, Vector3.one, Quaternion.identity));
    }

    [Fact]
    public void TimingAction_RunsEachFrame_ThenEndsOnce()
    {
        int frames = 0, ends = 0;
        TimeAction action = scene.Center.AddTimingAction(0.1f, () => frames++, () => ends++);
        scene.Wait(0.06f);
        // Extends the running action through the handle that the search returns, so its total time
        // becomes 0.2 seconds.
        scene.Center.SearchTimingAction(action).DurationTime += 0.1f;
        scene.Wait(1);
        // With the duration now 0.2 seconds, the per-frame callback must run 10 or 11 times, and
        // the end callback must run once.
        Assert.InRange(frames, 10, 11);
        Assert.Equal(1, ends);
        Assert.Null(scene.Center.SearchTimingAction(action));
    }

    [Fact]
    public void RunnersLeftBehind_AreRemoved_AndTheCountFollows()
    {
        GameObject runner = Active("Player")[0];
        // Swipes away from the runner's side so it is not caught and is left behind.
        scene.Swipe(runner.transform.position.x > 0 ? -100 : 100, 0);
        scene.Wait(3.5f);
        Assert.False(runner.activeSelf);
        Assert.Equal("0", scene.Counter.text);
        Assert.Equal(Active("Player").Length, scene.Chaser.PlayerCount);
    }
}
