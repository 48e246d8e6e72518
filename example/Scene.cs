/*
 * Builds a game scene whose scripts are added under an inactive root, has their serialized fields
 * filled by name, then activates the root so each Awake finds its fields set. Templates for the
 * runner and the effects sit under a Prefabs object that is never activated. After that, Wait,
 * Swipe and Put drive frames, input and placed objects, and Status prints one line of state.
 */
using System;
using System.Collections.Generic;
using Animancer;
using RayFire;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part: builds the scene the game loads (inactive, filled, then activated) and plays frames and swipes.
/// Lanes are x = -0.4, 0 and 0.4; ahead is +z; the road's top is y = 0.
/// </summary>
public class Scene
{
    public const float FrameTime = 0.02f;
    public static readonly string[] Pickups = { "金币", "增强1", "磁铁", "金骷髅", "喷气背包" };
    public readonly GameCenter Center;
    public readonly Staff Chaser;
    public readonly AnimationCollictiones Animation;
    public readonly Transform Camera;
    public readonly Text Counter;
    public readonly GameObject GameOverPanel;

    public Scene()
    {
        // Resets every object, prefab, coroutine and tween, the clock and the random seed, so each
        // Scene starts alike.
        Host.Clear();
        GameObject root = new GameObject("Scene"), prefabs = new GameObject("Prefabs");
        // While the root is inactive, AddComponent runs no Awake. GameCenter.Awake reads M_Camera
        // and AnimationCollictiones.Awake plays Clips[0], so SetField must come first for both.
        root.SetActive(false);
        // Prefabs stays inactive, so its templates never wake or update. Their own activeSelf
        // stays true, so a copy made by Instantiate, which has no parent, comes up active and
        // wakes.
        prefabs.SetActive(false);
        Camera = Make("Main Camera", root).transform;
        Camera.position = new Vector3(0, 1, -2);
        Counter = Make("PlayerCount", root).AddComponent<Text>();
        Counter.text = "0";
        GameOverPanel = Make("GameOver", root);
        GameOverPanel.SetActive(false);

        Center = Make("GameCenter", root).AddComponent<GameCenter>();
        var preload = new List<GameObject>();
        foreach (var name in new[] { "train_Yellow", "train_Blue", "train_Red", "障碍", "train_Slope" })
        {
            preload.Add(Make(name, prefabs));
            preload[^1].AddComponent<RayfireRigidRoot>();
        }
        Center.SetField("PreloadObjects", preload);
        Center.SetField("M_Camera", Camera);
        Center.SetField("PlayerCountText", Counter);
        Center.SetField("GameOverPanel", GameOverPanel);
        Make("MapSpawn", root).AddComponent<MapSpawn>();
        // Height 1 with center -0.5 puts the road's top at y = 0, and it spans z from -50000 to
        // 50000.
        GameObject road = Box("Road", root, 3, new Vector3(3, 1, 100000), -0.5f);
        road.tag = "None";

        // Height 0.5 with center 0.25 puts the box's bottom at the object's own y, so placed at y
        // = 0 it stands on the road.
        GameObject runner = Box("Player", prefabs, 9, new Vector3(0.15f, 0.5f, 0.15f), 0.25f);
        runner.AddComponent<Rigidbody>();
        runner.AddComponent<Player>();
        Resources.Add("Prefab/跑酷素材/Player/Player", runner);
        foreach (var path in new[] { "Player/被绑架的主角", "Player/EnergyExplosionYellow", "FX/Clouds", "FX/MagicBuffYellow", "FX/MagicNovaYellow" })
            Resources.Add("Prefab/跑酷素材/" + path, Make(path.Substring(path.IndexOf('/') + 1), prefabs));

        GameObject chaser = Box("Staff", root, 0, new Vector3(0.2f, 0.5f, 0.2f), 0.25f);
        Rigidbody body = chaser.AddComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.FreezeRotation;
        AnimancerComponent animancer = chaser.AddComponent<AnimancerComponent>();
        Animation = chaser.AddComponent<AnimationCollictiones>();
        Animation.SetField("M_Animancer", animancer);
        var clips = new List<AnimationClip>();
        // Each clip lasts 0.5 s, so an OnEnd fires after 25 frames of FrameTime. Run, listed
        // first, plays when the chaser's scripts wake.
        foreach (var name in new[] { "Run", "Run2", "Rush", "Jump", "Jump_Attack", "Roll", "Left", "Right", "LeftFoot", "RightFoot", "CatchPlayer", "Bump", "FlyBefore", "Fly" })
            clips.Add(new AnimationClip { name = name, length = 0.5f });
        Animation.SetField("Clips", clips);
        Chaser = chaser.AddComponent<Staff>();
        Chaser.RushFx = Effect("RushFx", chaser);
        Chaser.GravityFx = Effect("GravityFx", chaser);
        Chaser.AttackFx = Effect("AttackFx", chaser);
        Chaser.FlyFx = Effect("FlyFx", chaser);
        Chaser.PlayerCatchFx = Effect("PlayerCatchFx", chaser);
        Chaser.SetField("Bomb", chaser.AddComponent<RayfireBomb>());
        Chaser.SetField("FlyBomb", chaser.AddComponent<RayfireBomb>());
        Chaser.SetField("FootOffset", new Vector3(0, 0.02f, 0));
        Chaser.SetField("FrontOffset", new Vector3(0, 0.22f, 0.1f));
        Chaser.SetField("M_Rigidbody", body);
        Chaser.SetField("M_Transform", chaser.transform);
        Chaser.SetField("M_AnimancerAnimation", Animation);
        // Activation wakes scripts in child order: the counter's Text, GameCenter, MapSpawn, then
        // the chaser's components. So GameCenter.instance and MapSpawn.Instance exist before any
        // script on the chaser wakes.
        root.SetActive(true);
    }

    private static GameObject Make(string name, GameObject parent)
    {
        GameObject o = new GameObject(name);
        if (parent != null) o.transform.parent = parent.transform;
        return o;
    }

    private static GameObject Effect(string name, GameObject parent)
    {
        GameObject o = Make(name, parent);
        o.SetActive(false);
        return o;
    }

    /// <summary>An object with a box collider standing on the road, centerY up.</summary>
    private static GameObject Box(string name, GameObject parent, int layer, Vector3 size, float centerY)
    {
        GameObject o = Make(name, parent);
        o.layer = layer;
        BoxCollider box = o.AddComponent<BoxCollider>();
        box.size = size;
        box.center = new Vector3(0, centerY, 0);
        return o;
    }

    public void Wait(float seconds)
    {
        // Runs whole frames of 0.02 s while time remains: 0.05 gives frames at t = 0, 0.02 and
        // 0.04, three in all. The 1e-4 margin keeps float drift, such as t summing to just under
        // 0.06, from adding a fourth frame to a wait of 0.06. Zero or less runs no frame.
        for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Host.Frame(FrameTime);
    }

    /// <summary>One swipe: press, a drag of 100 that way for a frame, release.</summary>
    public void Swipe(float x, float y)
    {
        PlayerInputActions.PlayerActions input = Center.playerinput.Player;
        // Press fires ActionOver's started handlers, and the drag value is set before the frame so
        // scripts can read it during that one frame. The releases clear it afterwards.
        input.ActionOver.Press();
        input.Drag.SetValue(new Vector2(x, y));
        Host.Frame(FrameTime);
        input.Drag.Release();
        input.ActionOver.Release();
    }

    /// <summary>A pickup (trigger, one child) or an obstacle in lane -1, 0 or 1, ahead of the chaser, on the track.</summary>
    public GameObject Put(string name, int lane, float ahead)
    {
        if (lane < -1 || lane > 1) throw new FormatException("the lane is -1, 0 or 1");
        GameObject thing;
        // Pickups become layer-6 trigger cubes. The other names get solid layer-3 boxes: the name
        // checked after the slope gets a box from y = 0.2 to 0.5, leaving 0.2 clear above the
        // road, and any other name gets a box 0.5 high and 1.5 long.
        if (Array.IndexOf(Pickups, name) >= 0)
        {
            thing = Box(name, null, 6, new Vector3(0.3f, 0.3f, 0.3f), 0.15f);
            thing.GetComponent<Collider>().isTrigger = true;
            Make("Model", thing).layer = 6;
        }
        else if (name == "斜面")
        {
            thing = Make(name, null);
            Box(name, thing, 3, new Vector3(0.3f, 0.2f, 1), 0.1f);
        }
        else if (name == "路障")
            thing = Box(name, null, 3, new Vector3(0.3f, 0.3f, 0.3f), 0.35f);
        else
            thing = Box(name, null, 3, new Vector3(0.3f, 0.5f, 1.5f), 0.25f);
        // Lane 1 with ahead 3 and the chaser at z = 10 gives (0.4, 0, 13).
        thing.transform.position = new Vector3(lane * 0.4f, 0, Chaser.M_TRANSFORM.position.z + ahead);
        // Registering it lets MapSpawn return it to the pool once it is 5 behind the chaser.
        MapSpawn.Instance.AddAllSpawned(thing.transform);
        return thing;
    }

    public string Status()
    {
        Vector3 p = Chaser.M_TRANSFORM.position;
        return FormattableString.Invariant($"time {Time.time:0.00} chaser {p.x:0.00} {p.y:0.00} {p.z:0.00} speed {Chaser.PlayerSpeed} animation {Animation.GetAnimationName()} caught {Counter.text} runners {Chaser.PlayerCount} gameover {GameOverPanel.activeSelf}");
    }
}
