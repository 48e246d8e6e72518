/*
 * Shares one hub through the static instance. It holds a list of timed actions that Update
 * advances by Time.deltaTime, a pool of inactive objects keyed by name, camera shake and two UI
 * updates. Delayed pool returns and the shake both ride on timed actions, so neither finishes
 * unless Update runs. Awake must come after M_Camera is set, since it keeps that position as the
 * camera's rest point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A timed action: EveryFrame runs each frame until DurationTime has passed, then OnEnd runs once.
/// </summary>
public class TimeAction
{
    /// <summary>
    /// NowTime adds up frame times. With DurationTime 0, an action runs EveryFrame once and ends in
    /// the same Update.
    /// </summary>
    public float DurationTime, NowTime;
    public UnityAction EveryFrame, OnEnd;
}

/// <summary>
/// The game's hub: input, the object pool, timed actions, camera shake and the UI.
/// </summary>
public class GameCenter : MonoBehaviour
{
    public static GameCenter instance;
    public PlayerInputActions playerinput;
    [SerializeField] private List<GameObject> PreloadObjects = new List<GameObject>();
    [SerializeField] private Transform M_Camera;
    [SerializeField] private Text PlayerCountText;
    [SerializeField] private GameObject GameOverPanel;
    private int CatchCount = 0;
    private Vector3 CameraPos;
    private Dictionary<string, Queue<GameObject>> Pool = new Dictionary<string, Queue<GameObject>>();
    private List<TimeAction> TimingActions = new List<TimeAction>();
    private void Awake()
    {
        instance = this;
        playerinput = new PlayerInputActions();
        playerinput.Enable();
        CameraPos = M_Camera.position;
    }
    private void Update()
    {
        // Looping over a copy lets callbacks add or remove actions. An action added during the
        // loop first runs next frame.
        foreach (var i in TimingActions.ToArray())
        {
            i.NowTime += Time.deltaTime;
            i.EveryFrame?.Invoke();
            if (i.NowTime >= i.DurationTime)
            {
                // Removed before OnEnd runs, so SearchTimingAction already returns null inside
                // OnEnd.
                TimingActions.Remove(i);
                i.OnEnd?.Invoke();
            }
        }
    }
    public TimeAction AddTimingAction(float duration, UnityAction everyFrame, UnityAction onEnd)
    {
        TimeAction action = new TimeAction { DurationTime = duration, EveryFrame = everyFrame, OnEnd = onEnd };
        TimingActions.Add(action);
        return action;
    }
    /// <summary>
    /// Gives back key while it is pending, and null once it has ended or was never added.
    /// </summary>
    public TimeAction SearchTimingAction(TimeAction key) => TimingActions.Find(i => i == key);
    public GameObject GetObject_Path(string path, Vector3 pos, Quaternion rot) => GetObject(Resources.Load<GameObject>(path), pos, rot);
    public GameObject GetObject_Preload_Name(string name, Vector3 pos, Quaternion rot) => GetObject(PreloadObjects.Find(i => i.name == name), pos, rot);
    /// <summary>
    /// The pool is keyed by name: a returned object of that name is handed out again before a new copy is made.
    /// </summary>
    private GameObject GetObject(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        if (Pool.TryGetValue(prefab.name, out var queue) && queue.Count > 0)
        {
            GameObject obj = queue.Dequeue();
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return obj;
        }
        GameObject copy = Instantiate(prefab, pos, rot);
        // Unity's Instantiate adds (Clone) to the name. Restoring the name keeps the copy under
        // the prefab's pool key.
        copy.name = prefab.name;
        return copy;
    }
    public void PutObject(GameObject obj, float delay)
    {
        if (delay > 0)
        {
            // With a delay, the object is returned later by a timed action that calls this again
            // with 0.
            AddTimingAction(delay, null, () => PutObject(obj, 0));
            return;
        }
        // An object already back in the pool is not queued twice.
        if (!obj.activeSelf) return;
        obj.SetActive(false);
        // Detached so a former parent's position no longer carries it.
        obj.transform.parent = null;
        if (!Pool.ContainsKey(obj.name)) Pool[obj.name] = new Queue<GameObject>();
        Pool[obj.name].Enqueue(obj);
    }
    public void Shake_Camera()
    {
        // For 0.2 s, each frame sets the camera up to 0.05 off its rest point in x and y, and
        // OnEnd puts it back.
        AddTimingAction(0.2f, () => M_Camera.position = CameraPos + new Vector3(Random.Range(-0.05f, 0.05f), Random.Range(-0.05f, 0.05f), 0), () => M_Camera.position = CameraPos);
    }
    public void UI_F_AddPlayerCount()
    {
        CatchCount++;
        PlayerCountText.text = CatchCount.ToString();
    }
    public void UIFUNCTION_GameOver()
    {
        GameOverPanel.SetActive(true);
    }
}
