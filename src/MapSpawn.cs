using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps what stands on the track. Whatever is removed, or falls 5 behind the chaser, goes back to the pool.
/// </summary>
public class MapSpawn : MonoBehaviour
{
    public static MapSpawn Instance;
    private List<Transform> AllSpawned = new List<Transform>();
    private Staff M_Staff;
    private void Awake()
    {
        Instance = this;
        M_Staff = FindObjectOfType<Staff>();
    }
    private void Update()
    {
        foreach (var i in AllSpawned.ToArray())
        {
            if (i.position.z < M_Staff.M_TRANSFORM.position.z - 5) AllSpawnedRemoveAt(i);
        }
    }
    public void AddAllSpawned(Transform t)
    {
        AllSpawned.Add(t);
    }
    public void AllSpawnedRemoveAt(Transform t)
    {
        AllSpawned.Remove(t);
        t.GetComponent<Player>()?.SetDie();
        GameCenter.instance.PutObject(t.gameObject, 0);
    }
}
